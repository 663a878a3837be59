/*
 * A transport detail row with the ten columns of SapTransportDetailsRfcOutputDirectory under the
 * same property names, all strings. Unlike the other response models it has no JsonProperty
 * attributes, so its JSON names follow the property names and the serializer settings.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;

public class SapTransportDetailsResponseDto
{

    public  string Trkorr { get; set; } = string.Empty;
    
    public string TRFunction { get; set; } = string.Empty;
    
    public string TRStatus { get; set; } = string.Empty;
    
    public string TarSystem { get; set; } = string.Empty;
    
    public string KorrDev { get; set; } = string.Empty;
    
    public string As4User { get; set; } = string.Empty;
    
    public string As4Date { get; set; } = string.Empty;
    
    public string As4Time { get; set; } = string.Empty;
    
    public string StrKorr { get; set; } = String.Empty;
    
    public string As4Text { get; set; } = string.Empty;


}
