namespace UiPath.Studio.Plugin.Workflow.Robot.Models;

public class ObjectDescription
{
}
