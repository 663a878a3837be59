using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;

// ReSharper disable SimplifyLinqExpressionUseMinByAndMaxBy

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Collects what goes into a package: the versions and applications of the selected node,
    /// copies of its objects in the project's local source, and the NuGet file group built from
    /// that copy.
    /// </summary>
    public class ObjectPublisher
    {
        private readonly bool _publishEntireLibrary;
        private readonly LibrarySourceModel _originalSource;
        private readonly LibrarySourceModel _tmpSource;
        private readonly IFileSystem _fileSystem;
        private readonly IObjectBrowserShellService _objectBrowserShellService;
        private readonly IObjectNodeModel _nodeModel;

        public ObjectPublisher(IFileSystem fileSystem, IObjectBrowserShellService objectBrowserShellService, IProject project, IObjectNodeModel nodeModel)
        {
            // A node with no reference stands for a whole library; any other node is published as
            // a single application.
            _publishEntireLibrary = nodeModel.Reference == null;
            _fileSystem = fileSystem;
            _objectBrowserShellService = objectBrowserShellService;
            _nodeModel = nodeModel;
            _originalSource = nodeModel.Source;
            _tmpSource = _objectBrowserShellService.GetLocalSourceForPath(project.Directory);
        }

        public async Task<IEnumerable<(string name, string reference)>> GetVersionsToPublish(ObjectModel application)
        {
            // App and Library nodes list every version held under the application; an AppVersion
            // node publishes only itself, and any other type throws.
            if (_nodeModel.Type == "App" || _nodeModel.Type == "Library")
            {
                //Toate versiunile aplicatiei sunt in modelul aplicatiei
                var objectsOfType = await _objectBrowserShellService.GetObjectsAsync(_originalSource, application);
                return objectsOfType.Select(o => (o.Name, o.Reference));
            }
            if (_nodeModel.Type == "AppVersion")
            {
                return new[] { (_nodeModel.Name, _nodeModel.Reference) };
            }

            throw new System.NotSupportedException();
        }

        /// <summary>
        /// If we try to publish applications from an entire library
        /// we have to query all the elements in the library in order
        /// to query the applications that were previously published.
        /// If it is a specific application we query just for that
        /// element to be sure it has the required reference to study it.
        /// </summary>
        /// <returns>The object models for the underlying library application/applications.</returns>
        /// <exception cref="NotSupportedException"></exception>
        public async Task<IEnumerable<ObjectModel>> GetApplicationsForPublish()
        {
            //Daca avem biblioteca completa, vom avea nevoie de reconstituirea acesteia tot dupa referinte (ce reconstituie mai departe _source respectiv _tmpSource).
            //Pentru a putea apela metodele de update si publish este nevoie sa lucram cu referintele
            if (!_publishEntireLibrary)
            {
                // Only App and AppVersion nodes can be published one by one; other types with a
                // reference throw.
                if (_nodeModel.Type == "App")
                {
                    var app = await _objectBrowserShellService.Get(_originalSource, _nodeModel.Reference);
                    return new[] { app };
                }

                if (_nodeModel.Type == "AppVersion")
                {
                    var app = await _objectBrowserShellService.Get(_originalSource, _nodeModel.Reference);
                    //_nodeModel.Reference nu ne aduce informatiile noi doar referinta ObjectModel-ului.
                    //ObjectModel-ul identificat contine informatiile referitor la noua versiune a aplicatiei (fac spectific pentru AppVersions)
                    var actualApp = await _objectBrowserShellService.Get(_originalSource, app.ParentRef);
                    return new[] { actualApp };
                }

                throw new NotSupportedException();
            }

            //Getting the application model if the published element is a library
            return _objectBrowserShellService.GetObjects(_originalSource, null).ToList();
        }

        // Copies the objects (one by one and all their children) to a tmp location,
        // by source type.
        public void SaveObjects(List<string> referenceList)
        {
            // Blocks the caller until every copy finishes; the copies run one after another in
            // list order, and a failure surfaces as an AggregateException from Wait.
            Task.Run(async () =>
            {
                foreach (var reference in referenceList)
                {
                    var objectModel = await _objectBrowserShellService.Get(_originalSource, reference);
                    await _objectBrowserShellService.CopyObject(_originalSource, _tmpSource, objectModel.Reference, objectModel, true);
                }
            }).Wait();
        }

        public string GetLibraryId()
        {
            return _originalSource.Id;
        }

        public NugetFileGroup GetNugetFiles()
        {
            const string targetDir = @"contentFiles\any\any";
            const string includeFilter = "**";
            // Objects land under contentFiles\any\any\.objects in the package, and the "**" filter
            // takes every file in the temporary source folder.
            var actualTargetDir = _fileSystem.Path.Combine(targetDir, ".objects");
            return new NugetFileGroup(_tmpSource.FolderPath, includeFilter, actualTargetDir);
        }
    }
}
