/*
 * Pairs a command's Type string with the IOptions object that holds its arguments.
 */
using System;
namespace UiPath.CommandLine.Core.Arguments
{
    public class CapturedCommand
    {
        public string Type { get; set; }
        public IOptions Options { get; set; }
    }
}
