/*
 * Defines the AutoMapper maps between test-management events, Lucene documents and search DTOs.
 * Create and update events for test cases, requirements and test sets become Lucene documents
 * whose fields are all added in AfterMap, each document with a fresh InternalId. Delete events
 * collapse to the Guid Id of the object to remove. Stored documents returned by a search are read
 * back into SearchResultDto by field name, so the names written here and the names read in the
 * first map must match, including the "Objkey" spelling.
 */
using Lucene.Net.Documents;
using UiPath.TestManagementHub.Common.Enums;
using AutoMapper;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Search.Mapping;

public class SearchProfile : Profile
{
    public SearchProfile()
    {
        // Every document field is stored, so a hit read back from the index gives these values.
        CreateMap<Document, SearchResultDto>()
            .ForMember(x => x.Id, opt => opt.MapFrom(x => x.GetValues("Id").FirstOrDefault()))
            .ForMember(x => x.Name, opt => opt.MapFrom(x => x.GetValues("Name").FirstOrDefault()))
            .ForMember(x => x.ObjKey, opt => opt.MapFrom(x => x.GetValues("Objkey").FirstOrDefault()))
            .ForMember(x => x.ObjType, opt => opt.MapFrom(x => Enum.Parse<ObjectType>(x.GetValues("ObjectType").FirstOrDefault())))
            .ForMember(x => x.Label, opt => opt.MapFrom(x => x.GetValues("Label").FirstOrDefault()))
            .ForMember(x => x.ProjectId, opt => opt.MapFrom(x => x.GetValues("ProjectId").FirstOrDefault()));

        // These maps add fields rather than copy members, so a Document built by the mapper starts
        // empty and gets every field here; mapping into an existing document would append a second
        // copy of each field.
        CreateMap<TestCaseCreated, Document>()
            .AfterMap((tcc, doc) =>
            {
                // StringField indexes the whole value as one untokenized term, so Id, ProjectId,
                // InternalId and ObjectType suit exact-match lookups, while TextField values such
                // as Name and Objkey are analyzed into words for full-text search.
                doc.Fields.Add(new StringField("Id", tcc.Id.ToString(), Field.Store.YES));
                doc.Fields.Add(new TextField("Name", tcc.Name, Field.Store.YES));
                doc.Fields.Add(new TextField("Objkey", tcc.ObjKey, Field.Store.YES));
                // Label is written empty by every event map; labels are added and removed by the
                // label events, not by these maps.
                doc.Fields.Add(new TextField("Label", string.Empty, Field.Store.YES));
                doc.Fields.Add(new StringField("ProjectId", tcc.ProjectId.ToString(), Field.Store.YES));
                // A new Guid is made on each mapping, so mapping the same event twice gives two
                // different InternalId values.
                doc.Fields.Add(new StringField("InternalId", Guid.NewGuid().ToString(), Field.Store.YES));
                doc.Fields.Add(new StringField("ObjectType", ObjectType.TestCase.ToString(), Field.Store.YES));
                // StoredField keeps the value for read-back but does not index it, so AutomationId
                // can come back with a hit but cannot be searched on; only the test-case maps add
                // it.
                doc.Fields.Add(new StoredField("AutomationId", tcc.AutomationId.ToString() ?? string.Empty));
            });
        CreateMap<TestCaseUpdated, Document>()
           .AfterMap((tcu, doc) =>
           {
               doc.Fields.Add(new StringField("Id", tcu.Id.ToString(), Field.Store.YES));
               doc.Fields.Add(new TextField("Name", tcu.Name, Field.Store.YES));
               doc.Fields.Add(new TextField("Objkey", tcu.ObjKey, Field.Store.YES));
               doc.Fields.Add(new TextField("Label", string.Empty, Field.Store.YES));
               // Update maps write ProjectId as an empty string; only the create maps take it from
               // the event.
               doc.Fields.Add(new StringField("ProjectId", string.Empty, Field.Store.YES));
               doc.Fields.Add(new StringField("InternalId", Guid.NewGuid().ToString(), Field.Store.YES));
               doc.Fields.Add(new StringField("ObjectType", ObjectType.TestCase.ToString(), Field.Store.YES));
               doc.Fields.Add(new StoredField("AutomationId", tcu.AutomationId.ToString()));
           });
        CreateMap<RequirementCreated, Document>()
            .AfterMap((reqc, doc) =>
            {
                doc.Fields.Add(new StringField("Id", reqc.Id.ToString(), Field.Store.YES));
                doc.Fields.Add(new TextField("Name", reqc.Name, Field.Store.YES));
                doc.Fields.Add(new TextField("Objkey", reqc.ObjKey, Field.Store.YES));
                doc.Fields.Add(new TextField("Label", string.Empty, Field.Store.YES));
                doc.Fields.Add(new StringField("ProjectId", reqc.ProjectId.ToString(), Field.Store.YES));
                doc.Fields.Add(new StringField("InternalId", Guid.NewGuid().ToString(), Field.Store.YES));
                doc.Fields.Add(new StringField("ObjectType", ObjectType.Requirement.ToString(), Field.Store.YES));
            });
        CreateMap<RequirementUpdated, Document>()
            .AfterMap((requ, doc) =>
            {
                doc.Fields.Add(new StringField("Id", requ.Id.ToString(), Field.Store.YES));
                doc.Fields.Add(new TextField("Name", requ.Name, Field.Store.YES));
                doc.Fields.Add(new TextField("Objkey", requ.ObjKey, Field.Store.YES));
                doc.Fields.Add(new TextField("Label", string.Empty, Field.Store.YES));
                doc.Fields.Add(new StringField("ProjectId", string.Empty, Field.Store.YES));
                doc.Fields.Add(new StringField("InternalId", Guid.NewGuid().ToString(), Field.Store.YES));
                doc.Fields.Add(new StringField("ObjectType", ObjectType.Requirement.ToString(), Field.Store.YES));
            });
        CreateMap<TestSetCreated, Document>()
            .AfterMap((tsc, doc) =>
            {
                doc.Fields.Add(new StringField("Id", tsc.Id.ToString(), Field.Store.YES));
                doc.Fields.Add(new TextField("Name", tsc.Name, Field.Store.YES));
                doc.Fields.Add(new TextField("Objkey", tsc.ObjKey, Field.Store.YES));
                doc.Fields.Add(new TextField("Label", string.Empty, Field.Store.YES));
                doc.Fields.Add(new StringField("ProjectId", tsc.ProjectId.ToString(), Field.Store.YES));
                doc.Fields.Add(new StringField("InternalId", Guid.NewGuid().ToString(), Field.Store.YES));
                doc.Fields.Add(new StringField("ObjectType", ObjectType.TestSet.ToString(), Field.Store.YES));
            });
        CreateMap<TestSetUpdated, Document>()
            .AfterMap((tsu, doc) =>
            {
                doc.Fields.Add(new StringField("Id", tsu.Id.ToString(), Field.Store.YES));
                doc.Fields.Add(new TextField("Name", tsu.Name, Field.Store.YES));
                doc.Fields.Add(new TextField("Objkey", tsu.ObjKey, Field.Store.YES));
                doc.Fields.Add(new TextField("Label", string.Empty, Field.Store.YES));
                doc.Fields.Add(new StringField("ProjectId", string.Empty, Field.Store.YES));
                doc.Fields.Add(new StringField("InternalId", Guid.NewGuid().ToString(), Field.Store.YES));
                doc.Fields.Add(new StringField("ObjectType", ObjectType.TestSet.ToString(), Field.Store.YES));
            });

        // Delete events map straight to their Id, so mapping one of them to Guid yields the key to
        // delete by.
        CreateMap<TestSetDeleted, Guid>().ConvertUsing(source => source.Id);
        CreateMap<TestCaseDeleted, Guid>().ConvertUsing(source => source.Id);
        CreateMap<RequirementDeleted, Guid>().ConvertUsing(source => source.Id);
        // These DTO-to-event maps rely on AutoMapper's default matching of same-named members,
        // with no custom rules.
        CreateMap<TestCaseDto, TestCaseCreated>();
        CreateMap<RequirementDto, RequirementCreated>();
        CreateMap<TestSetDto, TestSetCreated>();
        // SearchIndexEntity likewise maps to SearchIndexDto by same-named members.
        CreateMap<Domain.SearchIndexEntity, SearchIndexDto>();
    }
}
