/*
 * Holds a file's raw bytes together with its content type and file name.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CustomFileDto
{
    public byte[] FileContents { get; set; }
    public string ContentType { get; set; }
    public string FileName { get; set; }
}
