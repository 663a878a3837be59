/*
 * Tree node for one referenced web service. It is named after the service's namespace and keeps
 * the service's document URI and unique reference. Its single child is a file item the factory
 * creates for Location, rebuilt on refresh. IconUri checks IsValid, then IsResolved, to pick the
 * invalid, unresolved or installed icon. Equality compares name, document URI and unique
 * reference, while the hash uses only name and document URI, so equal items still hash alike.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    public class WebServiceProjectItem : ProjectItemBase, IEquatable<WebServiceProjectItem>
    {
        private const string InstalledServiceImageUri = "InstalledServiceIcon";
        private const string UnresolvedServiceImageUri = "UnresolvedServiceIcon";
        private const string InvalidServiceImageUri = "InvalidServiceImageIcon";

        private string _location;

        private readonly IProjectItemFactory _factory;
        private readonly string _uniqueReference;

        public WebServiceProjectItem(IProjectItem parent, IProjectItemFactory factory, IWebServiceReference webService) : base(parent)
        {
            _factory = factory;
            _uniqueReference = webService.UniqueReference;
            Name = webService?.Namespace ?? string.Empty;
            WebDocumentUri = webService?.WebDocumentUri;
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.WorkflowService;

        public override string IconUri
        {
            get
            {
                if (!IsValid)
                {
                    return InvalidServiceImageUri;
                }
                else if (!IsResolved)
                {
                    return UnresolvedServiceImageUri;
                }
                return InstalledServiceImageUri;
            }
        }

        /// <summary>
        /// Starts false and only derived classes can set it, so a valid base instance shows the
        /// unresolved icon.
        /// </summary>
        public bool IsResolved { get; protected set;}
        
        public override IReadOnlyCollection<IProjectItem> GetChildren(bool refresh = false)
        {
            if (_children == null || refresh)
            {
                _children =
                    new List<IProjectItem>() { _factory.CreateFileProjectItem(this, _location) };
            }

            return _children;
        }

        public override string Location
        {
            get => _location;
            protected set => _location = value;
        }

        public string WebDocumentUri { get; }

        #region hashing methods
        /// <summary>
        /// The constructor sets Name to at least an empty string. A null other reads as three
        /// nulls, so it does not match a name set there.
        /// </summary>
        public bool Equals(WebServiceProjectItem other)
        {
            return (Name, WebDocumentUri, _uniqueReference) ==
                (other?.Name, other?.WebDocumentUri, other?._uniqueReference);
        }

        public override bool Equals(object obj)
        {
            return obj is WebServiceProjectItem webService && Equals(webService);
        }

        public override int GetHashCode()
        {
            return (Name, WebDocumentUri).GetHashCode();
        }
        #endregion
    }
}
