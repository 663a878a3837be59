/*
 * AutoMapper mappings for the qTest defect flow. The incoming create command becomes background
 * task arguments, those become the qTest create-defect command, and that command becomes the
 * ConnectorDefectSynced event.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.Qtest.Connector.Mappings;

public class QtestDefectProfile : Profile
{
    public QtestDefectProfile()
    {
        // Test-management ids are renamed into Tm-prefixed members; every other member is matched
        // by identical name.
        CreateMap<CreateConnectorDefect, QtestCreateDefectBackgroundTaskArgs>()
            .ForMember(dest => dest.TmDefectId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
            .ForMember(dest => dest.TmTestCaseLogId, opts => opts.MapFrom(src => src.TestCaseLogId))
            .ForMember(dest => dest.LinkedTmRequirements,
                opts => opts.MapFrom(src => src.LinkedRequirements));

        // No explicit members, so every member is copied by matching name.
        CreateMap<QtestCreateDefectBackgroundTaskArgs, CreateQtestDefect>();

        // TmDefectId is mapped back to Id so the synced event carries the test-management defect
        // id.
        CreateMap<CreateQtestDefect, ConnectorDefectSynced>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.TmDefectId));
    }
}
