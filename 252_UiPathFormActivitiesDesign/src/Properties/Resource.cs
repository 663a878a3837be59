/*
 * Public subclass that exposes the design resource strings under the name Resource.
 */
namespace UiPath.Form.Activities.Design.Properties
{
    public class Resource : UiPath.Form.Activities.Design.Properties.UiPath_Form_Activities_Design
    {

    }
}
