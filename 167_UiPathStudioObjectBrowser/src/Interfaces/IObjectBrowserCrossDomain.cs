/*
 * Extends the object browser service with operations on library sources, each addressed by a
 * LibrarySourceModel and a string object reference. The operations cover reading object trees and
 * content, saving, copying and deleting objects, resolving paths, names and aliases, fetching
 * images, and showing editor, selection, recorder and highlight views. Most members return
 * AppDomainAwaitable values. GetObjects, GetContent and NameExists return plain values instead,
 * and each has an awaitable counterpart.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared;

namespace UiPath.Studio.ObjectBrowser.Interfaces
{
    public interface IObjectBrowserCrossDomain : IObjectBrowserService
    {
        /// <summary>
        /// Unlike the other members, this takes the source as an id string rather than a
        /// LibrarySourceModel, plus an IntPtr owner; the nullable bool result allows a null outcome
        /// besides true and false.
        /// </summary>
        AppDomainAwaitable<bool?> ShowContentEditor(string sourceId, string objectReference, string contentName, IntPtr owner);

        void InvalidateCache();

        ObjectModel[] GetObjects(LibrarySourceModel source, ObjectModel parent);

        AppDomainAwaitable<ObjectModel[]> GetObjectsAsync(LibrarySourceModel source, ObjectModel parent);

        /// <summary>
        /// Takes the same parameters as GetObjectsAsync; the name marks it as the recursive
        /// variant.
        /// </summary>
        AppDomainAwaitable<ObjectModel[]> GetObjectsRecursiveAsync(LibrarySourceModel source, ObjectModel parent);

        AppDomainAwaitable<bool> Delete(LibrarySourceModel source, string reference);

        AppDomainAwaitable<ObjectModel> Get(LibrarySourceModel source, string reference);

        ContentModel[] GetContent(LibrarySourceModel source, string reference);

        AppDomainAwaitable<ContentModel[]> GetContentAsync(LibrarySourceModel source, string reference);

        AppDomainAwaitable<ObjectModel> GetParent(LibrarySourceModel source, string reference);

        AppDomainAwaitable<string[]> GetImages(LibrarySourceModel source, string parentRef, string content);

        AppDomainAwaitable<byte[]> GetImage(LibrarySourceModel source, string imageRef);

        /// <summary>
        /// Returns a string rather than a bool; NameExistsAsync below has the same parameters and
        /// awaitable form.
        /// </summary>
        string NameExists(LibrarySourceModel source, string name, string parentRef);

        /// <summary>
        /// Takes no LibrarySourceModel, only the reference strings and a checkExists flag.
        /// </summary>
        AppDomainAwaitable<IReadOnlyCollection<string>> GetReferenceAliasesCrossDomain(string[] references, bool checkExists);

        AppDomainAwaitable<string> NameExistsAsync(LibrarySourceModel source, string name, string parentRef);

        AppDomainAwaitable<ObjectModel> Save(LibrarySourceModel source, ObjectModel model);

        AppDomainAwaitable<string> GetObjectPath(LibrarySourceModel source, ObjectModel model);

        AppDomainAwaitable<string[]> GetObjectPaths(LibrarySourceModel source, ObjectModel model);

        /// <summary>
        /// Takes both a source and a destination model; sourceRef names the object, destinationData
        /// describes the target, and copyChilds decides whether child objects come along.
        /// </summary>
        AppDomainAwaitable<ObjectModel> CopyObject(LibrarySourceModel source, LibrarySourceModel destination, string sourceRef, ObjectModel destinationData, bool copyChilds);

        AppDomainAwaitable<bool?> ShowObjectSelection(LibrarySourceModel source, ObjectModel obj);

        AppDomainAwaitable<bool?> ShowObjectRecorder(LibrarySourceModel source, ObjectModel obj, string selectionName);

        AppDomainAwaitable<bool> ShowHighlight(LibrarySourceModel source, ObjectModel obj);

        AppDomainAwaitable<string> GetContentData(LibrarySourceModel source, ObjectModel model, string contentName);
    }
}
