// Stand-in for the ASP.NET Identity 2 core library (not served here), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public interface IUser<out TKey>
    {
        TKey Id { get; }
        string UserName { get; set; }
    }

    public interface IRole<out TKey>
    {
        TKey Id { get; }
        string Name { get; set; }
    }

    public class IdentityResult
    {
        public IdentityResult(params string[] errors) : this((IEnumerable<string>)errors) { }

        public IdentityResult(IEnumerable<string> errors)
        {
            Errors = errors?.ToList() ?? new List<string>();
            Succeeded = false;
        }

        protected IdentityResult(bool success)
        {
            Succeeded = success;
            Errors = new string[0];
        }

        public bool Succeeded { get; private set; }

        public IEnumerable<string> Errors { get; private set; }

        public static IdentityResult Success { get; } = new IdentityResult(true);

        public static IdentityResult Failed(params string[] errors) => new IdentityResult(errors);
    }

    public sealed class UserLoginInfo
    {
        public UserLoginInfo(string loginProvider, string providerKey)
        {
            LoginProvider = loginProvider;
            ProviderKey = providerKey;
        }

        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
    }

    public interface IIdentityValidator<in T>
    {
        Task<IdentityResult> ValidateAsync(T item);
    }

    public class IdentityMessage
    {
        public virtual string Destination { get; set; }
        public virtual string Subject { get; set; }
        public virtual string Body { get; set; }
    }

    public interface IIdentityMessageService
    {
        Task SendAsync(IdentityMessage message);
    }

    public enum PasswordVerificationResult
    {
        Failed = 0,
        Success = 1,
        SuccessRehashNeeded = 2
    }

    public interface IPasswordHasher
    {
        string HashPassword(string password);
        PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword);
    }

    /// <summary>
    /// Salted PBKDF2 (HMAC-SHA1, 1000 rounds): a zero marker byte, 16 bytes of salt and 32 of
    /// subkey, in base 64.
    /// </summary>
    public class PasswordHasher : IPasswordHasher
    {
        private const int SaltSize = 16;
        private const int SubkeySize = 32;
        private const int Iterations = 1000;

        public virtual string HashPassword(string password)
        {
            if (password == null)
                throw new ArgumentNullException(nameof(password));
            using (var deriveBytes = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
            {
                var output = new byte[1 + SaltSize + SubkeySize];
                Buffer.BlockCopy(deriveBytes.Salt, 0, output, 1, SaltSize);
                Buffer.BlockCopy(deriveBytes.GetBytes(SubkeySize), 0, output, 1 + SaltSize, SubkeySize);
                return Convert.ToBase64String(output);
            }
        }

        public virtual PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            if (hashedPassword == null)
                return PasswordVerificationResult.Failed;
            if (providedPassword == null)
                throw new ArgumentNullException(nameof(providedPassword));
            byte[] src;
            try { src = Convert.FromBase64String(hashedPassword); }
            catch (FormatException) { return PasswordVerificationResult.Failed; }
            if (src.Length != 1 + SaltSize + SubkeySize || src[0] != 0)
                return PasswordVerificationResult.Failed;
            var salt = new byte[SaltSize];
            Buffer.BlockCopy(src, 1, salt, 0, SaltSize);
            using (var deriveBytes = new Rfc2898DeriveBytes(providedPassword, salt, Iterations))
            {
                var expected = deriveBytes.GetBytes(SubkeySize);
                int diff = 0;
                for (int i = 0; i < SubkeySize; i++)
                    diff |= expected[i] ^ src[1 + SaltSize + i];
                return diff == 0 ? PasswordVerificationResult.Success : PasswordVerificationResult.Failed;
            }
        }
    }

    public interface IUserStore<TUser, in TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        Task CreateAsync(TUser user);
        Task UpdateAsync(TUser user);
        Task DeleteAsync(TUser user);
        Task<TUser> FindByIdAsync(TKey userId);
        Task<TUser> FindByNameAsync(string userName);
    }

    public interface IUserLoginStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task AddLoginAsync(TUser user, UserLoginInfo login);
        Task RemoveLoginAsync(TUser user, UserLoginInfo login);
        Task<IList<UserLoginInfo>> GetLoginsAsync(TUser user);
    }

    public interface IUserRoleStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task AddToRoleAsync(TUser user, string roleName);
        Task RemoveFromRoleAsync(TUser user, string roleName);
        Task<IList<string>> GetRolesAsync(TUser user);
        Task<bool> IsInRoleAsync(TUser user, string roleName);
    }

    public interface IRoleStore<TRole, in TKey> : IDisposable where TRole : IRole<TKey>
    {
        Task CreateAsync(TRole role);
        Task UpdateAsync(TRole role);
        Task DeleteAsync(TRole role);
        Task<TRole> FindByIdAsync(TKey roleId);
        Task<TRole> FindByNameAsync(string roleName);
    }

    /// <summary>
    /// Validates and stores users through the store; logins and roles go through the store's
    /// login and role parts.
    /// </summary>
    public class UserManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
    {
        public UserManager(IUserStore<TUser, TKey> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
            PasswordHasher = new PasswordHasher();
        }

        protected internal IUserStore<TUser, TKey> Store { get; set; }
        public IPasswordHasher PasswordHasher { get; set; }
        public IIdentityValidator<TUser> UserValidator { get; set; }
        public IIdentityValidator<string> PasswordValidator { get; set; }
        public IIdentityMessageService EmailService { get; set; }

        public virtual async Task<IdentityResult> CreateAsync(TUser user)
        {
            if (UserValidator != null)
            {
                var result = await UserValidator.ValidateAsync(user);
                if (!result.Succeeded)
                    return result;
            }
            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> UpdateAsync(TUser user)
        {
            if (UserValidator != null)
            {
                var result = await UserValidator.ValidateAsync(user);
                if (!result.Succeeded)
                    return result;
            }
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual Task<TUser> FindByIdAsync(TKey userId) => Store.FindByIdAsync(userId);

        public virtual Task<TUser> FindByNameAsync(string userName) => Store.FindByNameAsync(userName);

        private async Task<TUser> FindOrThrow(TKey userId)
        {
            return await FindByIdAsync(userId) ?? throw new InvalidOperationException($"UserId not found: {userId}");
        }

        public virtual async Task<IdentityResult> AddLoginAsync(TKey userId, UserLoginInfo login)
        {
            var loginStore = Store as IUserLoginStore<TUser, TKey> ?? throw new NotSupportedException("Store does not implement IUserLoginStore.");
            var user = await FindOrThrow(userId);
            var logins = await loginStore.GetLoginsAsync(user);
            if (logins.Any(l => l.LoginProvider == login.LoginProvider && l.ProviderKey == login.ProviderKey))
                return IdentityResult.Failed("A user with that external login already exists.");
            await loginStore.AddLoginAsync(user, login);
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<IdentityResult> AddToRolesAsync(TKey userId, params string[] roles)
        {
            var roleStore = Store as IUserRoleStore<TUser, TKey> ?? throw new NotSupportedException("Store does not implement IUserRoleStore.");
            var user = await FindOrThrow(userId);
            var current = await roleStore.GetRolesAsync(user);
            foreach (var role in roles)
            {
                if (current.Contains(role))
                    return IdentityResult.Failed("User already in role.");
                await roleStore.AddToRoleAsync(user, role);
            }
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public void Dispose() => Store.Dispose();
    }

    public class RoleManager<TRole, TKey> : IDisposable where TRole : class, IRole<TKey> where TKey : IEquatable<TKey>
    {
        public RoleManager(IRoleStore<TRole, TKey> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
        }

        protected IRoleStore<TRole, TKey> Store { get; private set; }

        public virtual async Task<IdentityResult> CreateAsync(TRole role)
        {
            if (await FindByNameAsync(role.Name) != null)
                return IdentityResult.Failed($"Name {role.Name} is already taken.");
            await Store.CreateAsync(role);
            return IdentityResult.Success;
        }

        public virtual Task<TRole> FindByIdAsync(TKey roleId) => Store.FindByIdAsync(roleId);

        public virtual Task<TRole> FindByNameAsync(string roleName) => Store.FindByNameAsync(roleName);

        public void Dispose() => Store.Dispose();
    }

    public static class RoleManagerExtensions
    {
        public static TRole FindByName<TRole, TKey>(this RoleManager<TRole, TKey> manager, string roleName)
            where TRole : class, IRole<TKey> where TKey : IEquatable<TKey>
        {
            return Task.Run(() => manager.FindByNameAsync(roleName)).GetAwaiter().GetResult();
        }
    }
}
