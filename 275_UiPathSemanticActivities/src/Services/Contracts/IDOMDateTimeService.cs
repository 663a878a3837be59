using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Works out date formats, date-time types and date-time components of web elements.
    /// </summary>
    internal interface IDOMDateTimeService
    {
        /// <summary>
        /// Get date format
        /// </summary>
        SemaDateTimeFormatInfo GetDateFormat(WebElementData element, WebContextData webContext = null);

        /// <summary>
        /// Reads a date format from label text rather than from an element.
        /// </summary>
        SemaDateTimeFormatInfo GetDateFormatFromLabel(string label);

        /// <summary>
        /// Joins the child elements' formats into one format string for the group.
        /// </summary>
        string GetDateFormatFromChildren(WebElementData[] children);

        /// <summary>
        /// Get DateTime type (Component or NotComponent) by checking element type
        /// </summary>
        /// <exception cref="WebFaultException"></exception>
        DateTimeType GetNativeInputDateTimeType(WebElementData element);

        /// <summary>
        /// Get DateTime type (Component or NotComponent) by checking class name
        /// </summary>
        /// <exception cref="WebFaultException"></exception>
        DateTimeType GetDateTimeTypeByClass(WebElementData element);

        /// <summary>
        /// Get DateTime type (Component or NotComponent) by checking the calendar HTML element
        /// </summary>
        /// <exception cref="WebFaultException"></exception>
        DateTimeType GetDateTimeTypeByAriaControls(DOMCache cache, WebElementData element);

        /// <summary>
        /// Get DateTime type (Date or DateRange) by checking the parent class
        /// </summary>
        /// <exception cref="WebFaultException"></exception>
        DateTimeType GetDateRangeByParentClass(DOMCache cache, WebElementData element);

        /// <summary>
        /// Get DateTime ComponentType (Day, Month, Year) by checking the options of the element - in case of DropDown
        /// </summary>
        DateTimeComponentType GetComponentTypeByOptions(WebElementData element);

        /// <summary>
        /// Get DateTime ComponentType (Day, Month, Year) by checking the attributes of the element
        /// </summary>
        DateTimeComponentType GeComponentTypeByAttributes(WebElementData element);

        /// <summary>
        /// Get DateTime ComponentType (Day, Month, Year) by checking the value of the element
        /// </summary>
        DateTimeComponentType GetComponentTypeByValue(string value);
    }
}
