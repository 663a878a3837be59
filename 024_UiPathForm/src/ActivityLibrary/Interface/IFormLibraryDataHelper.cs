/*
 * Contract for moving values between activity Arguments and dictionaries: reading them from an
 * ActivityContext, with a separate dropdown read, and writing one field from parsed data.
 */
using System.Activities;
using System.Collections.Generic;

namespace UiPath.Form.ActivityLibrary.Interface
{
    public interface IFormLibraryDataHelper
    {
        Dictionary<string, object> ReadValueFromActivityArgs(Dictionary<string, Argument> fieldsCollection, ActivityContext context);
        Dictionary<string, object> ReadValueFromActivityArgsForDropdown(Dictionary<string, Argument> fieldsCollection, ActivityContext context);
        void SetArgumentValue(KeyValuePair<string, Argument> field, ActivityContext context, Dictionary<string, object> dataJsonDict);

    }

}
