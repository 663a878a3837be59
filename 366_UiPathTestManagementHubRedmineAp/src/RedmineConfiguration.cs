/*
 * Holds one Redmine server's connection settings, including an encrypted password and a task that
 * yields a password string.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.RedmineApi;

public class RedmineConfiguration
{
    public Guid Id { get; set; }

    public string ServerUrl { get; set; }

    public string Username { get; set; }

    public string EncryptedPassword { get; set; }

    public Task<string> PasswordTask { get; set; }
}
