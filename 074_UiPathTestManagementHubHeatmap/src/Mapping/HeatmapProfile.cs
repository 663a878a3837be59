/*
 * AutoMapper profile with convention-based maps, matched by member name. It maps the
 * create-heatmap command to the entity and back, the entity to the heatmap DTO, and the two SAP
 * RFC output directory types to their transport response DTOs.
 */
using AutoMapper;
using UiPath.TestManagementHub.Heatmap.Abstractions.Commands;
using UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;
using UiPath.TestManagementHub.Heatmap.Domain;

namespace UiPath.TestManagementHub.Heatmap.Mapping;

public class HeatmapProfile : Profile
{
    public HeatmapProfile()
    {
        CreateMap<CreateHeatmap, HeatmapEntity>();
        // The reverse map is declared separately; AutoMapper does not infer it from the map above.
        CreateMap<HeatmapEntity, CreateHeatmap>();
        CreateMap<HeatmapEntity, HeatmapDto>();
        CreateMap<SapTransportDetailsRfcOutputDirectory, SapTransportDetailsResponseDto>();
        CreateMap<SapAnalyseTransportRfcOutputDirectory, SapAnalyseTransportResponseDto>();
    }
}
