/*
 * Internal subclass of the design resource-string class that adds no members.
 */
using System.Resources;

namespace UiPath.IntelligentOCR.Activities.Design.Properties
{
    internal class Resources : UiPath_IntelligentOCR_Activities_Design
    {
    }
}
