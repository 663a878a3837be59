// Stand-in for the SSH-enabled Git library's error details on LibGit2SharpException: libgit2's
// error class (which the served library keeps in the exception's data) and error code (which it
// keeps in the exception's type).
using System;
using System.Reflection;

namespace LibGit2Sharp.Core
{
    /// <summary>libgit2's error classes (git_error_t).</summary>
    public enum GitErrorCategory
    {
        Unknown = -1,
        NoError = 0,
        NoMemory,
        Os,
        Invalid,
        Reference,
        Zlib,
        Repository,
        Config,
        Regex,
        Odb,
        Index,
        Object,
        Net,
        Tag,
        Tree,
        Indexer,
        Ssl,
        Submodule,
        Thread,
        Stash,
        Checkout,
        FetchHead,
        Merge,
        Ssh,
        Filter,
        Revert,
        Callback,
        CherryPick,
        Describe,
        Rebase,
        Filesystem,
        Patch,
        Worktree,
        Sha1,
    }

    /// <summary>libgit2's error codes (git_error_code).</summary>
    public enum GitErrorCode
    {
        Ok = 0,
        Error = -1,
        NotFound = -3,
        Exists = -4,
        Ambiguous = -5,
        BufferTooShort = -6,
        User = -7,
        BareRepo = -8,
        UnbornBranch = -9,
        Unmerged = -10,
        NonFastForward = -11,
        InvalidSpecification = -12,
        Conflict = -13,
        LockedFile = -14,
        Modified = -15,
        Auth = -16,
        Certificate = -17,
        Applied = -18,
        Peel = -19,
        EndOfFile = -20,
        Invalid = -21,
        Uncommitted = -22,
        Directory = -23,
        MergeConflict = -24,
        PassThrough = -30,
        IterOver = -31,
        Retry = -32,
        Mismatch = -33,
    }

    public static class LibGit2SharpExceptionExtensions
    {
        extension(LibGit2SharpException exception)
        {
            /// <summary>The error class that libgit2 reported; Unknown when it reported none.</summary>
            public GitErrorCategory GitErrorCategory =>
                exception.Data.Contains("libgit2.category")
                    ? (GitErrorCategory)Convert.ToInt32(exception.Data["libgit2.category"])
                    : GitErrorCategory.Unknown;

            /// <summary>
            /// The error code that libgit2 returned: the one the exception's type stands for, else
            /// the generic error.
            /// </summary>
            public GitErrorCode GitErrorCode
            {
                get
                {
                    var code = exception.GetType().GetProperty("ErrorCode", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    return code == null ? GitErrorCode.Error : (GitErrorCode)Convert.ToInt32(code.GetValue(exception));
                }
            }
        }
    }
}
