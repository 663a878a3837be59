/*
 * Process package entity keyed by its string package id, built either from full package data or
 * from one info string that is split into id and version.
 */
using System;
using Abp.Domain.Entities;
using UiPath.Core.Extensions;

namespace UiPath.Core.Model
{
    public class UiProcess : Entity<string>
    {
        public string Version { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public bool IsLatestVersion { get; private set; }

        public DateTimeOffset Published { get; private set; }

        public bool IsActive { get; set; }

        public UiProcess(string processId, string version, string title, string description, bool isLatestVersion, DateTimeOffset published) 
        {
            Id = processId;
            Version = version;
            Title = title;
            Description = description;
            IsLatestVersion = isLatestVersion;
            Published = published;
        }

        /// <summary>
        /// Only Id and Version are set here; Title and Description stay null, IsLatestVersion and
        /// IsActive stay false, and Published keeps its default value.
        /// </summary>
        public UiProcess(string basicInfo)
        {
            // The extension returns a pair whose Item1 becomes Id and Item2 becomes Version.
            var idAndVersion = basicInfo.GetPackageIdentifiers();
            Id = idAndVersion.Item1;
            Version = idAndVersion.Item2;
        }
    }
}
