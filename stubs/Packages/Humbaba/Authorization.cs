// Stand-in for the outside library Humbaba (role and right based authorization), which no registry serves.
using System.Security.Claims;
using Humbaba.Authorization.Entities;

namespace Humbaba.Authorization
{
    public abstract class Right
    {
    }

    public abstract class Role
    {
        public abstract string IdentityName { get; }

        public string? IdentityValue { get; set; }

        /// <summary>
        /// The types of Right that the role grants.
        /// </summary>
        public virtual Type[] Rights => [];
    }

    namespace Entities
    {
        public class AuthorizationResult
        {
            public bool Succeeded { get; init; }
        }
    }

    namespace Services
    {
        public interface IHumbabaAuthorizationService
        {
            Task<AuthorizationResult> AuthorizeAsync<TRight>(string? resourceValue) where TRight : Right;
        }

        public abstract class AbstractHumbabaAuthorizationService : IHumbabaAuthorizationService
        {
            /// <summary>
            /// Succeeds when one of the user's roles on that resource grants the right.
            /// </summary>
            public async Task<AuthorizationResult> AuthorizeAsync<TRight>(string? resourceValue) where TRight : Right
                => new()
                {
                    Succeeded = (await GetUserRoles())
                        .Any(r => r.IdentityValue == resourceValue && r.Rights.Contains(typeof(TRight)))
                };

            protected abstract Task<Role[]> GetUserRoles(ClaimsPrincipal? user = null);
        }
    }
}
