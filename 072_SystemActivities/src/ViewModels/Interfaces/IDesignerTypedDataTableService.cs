/*
 * Builds typed DataTable or DataRow types from a list of columns or from an options object. The
 * column-list overloads must be implemented. The options-based overloads and the
 * generate-with-callback method throw a feature-not-implemented exception unless an implementer
 * overrides them.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IDesignerTypedDataTableService
    {
        ValueTask UseTypedDataTableAsync(IReadOnlyList<DataColumn> columns);

        ValueTask UseTypedDataRowAsync(IReadOnlyList<DataColumn> columns);

        /// <summary>
        /// NoInlining makes GetCurrentMethod resolve to this method, so the exception it builds
        /// names the actual member together with its feature label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ValueTask UseTypedDataTableAsync(TypedDataTableOptions options) => throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "JitTypedDataTableServiceV2");

        [MethodImpl(MethodImplOptions.NoInlining)]
        ValueTask GenerateTypedDataTableAsync(TypedDataTableOptions options, Func<Type, ValueTask> asyncCallback) => throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "JitTypedDataTableServiceV6");

        [MethodImpl(MethodImplOptions.NoInlining)]
        ValueTask UseTypedDataRowAsync(TypedDataTableOptions options) => throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "JitTypedDataTableServiceV2");
    }
}
