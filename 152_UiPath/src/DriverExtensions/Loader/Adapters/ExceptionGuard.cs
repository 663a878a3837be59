/*
 * Runs a delegate and absorbs only MissingEnumException and MissingMemberException, logging the
 * message and returning a fallback; any other exception still reaches the caller. The fallback
 * depends on the overload the compiler picks: an empty string, false, default(T), an empty list,
 * or nothing for the void forms. Adapters wrap their reads of the loaded assembly's objects in
 * these calls, so an absent member or enum value degrades to a fallback.
 */
using UiPath.DriverExtensions.Loader.Exceptions;
using UiPath.Driver.Shared.Logger;

namespace UiPath.DriverExtensions.Loader.Adapters
{
    internal static class ExceptionGuard
    {

        public static string Call(Func<string> f)
        {
            try
            {
                return f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
                return "";
            }
        }

        public static bool Call(Func<bool> f)
        {
            try
            {
                return f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Awaiting inside the try lets the filter see exceptions raised when the task completes,
        /// not only those thrown while the task is being created.
        /// </summary>
        public static async Task<bool> Call(Func<Task<bool>> f)
        {
            try
            {
                return await f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
                return false;
            }
        }
        public static T Call<T>(Func<T> f)
        {
            try
            {
                return f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
                // For reference types this is null, for example an adapted status object; for
                // InstallMethodName it is None, the member with value zero.
                return default(T);
            }
        }
        
        public static async Task<T> Call<T>(Func<Task<T>> f)
        {
            try
            {
                return await f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
                return default(T);
            }
        }
        /// <summary>
        /// Chosen over Call&lt;T&gt;(Func&lt;T&gt;) for list-returning lambdas because its
        /// parameter type is more specific, so such callers get an empty list instead of null.
        /// </summary>
        public static List<T> Call<T>(Func<List<T>> f)
        {
            try
            {
                return f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
                return new List<T>();
            }
        }
        
        public static void Call(Action f)
        {
            try
            {
                f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
            }
        }
        
        public static async Task Call(Func<Task> f)
        {
            try
            {
                await f();
            }
            catch (Exception e) when (e is MissingEnumException || e is MissingMemberException)
            {
                Log.Error(e.Message);
            }
        }
    }
}
