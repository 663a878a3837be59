/*
 * Storage source choice: Cache is 0, the default, and SQL is 1.
 */
namespace Notification.Common.Domain.Models;

public enum Provider
{
    Cache = 0,
    SQL = 1
}
