using System;
using System.Security.Principal;
using System.Threading;

namespace EPiServer.TestTools
{
    internal class UserScope : IDisposable
    {
        private const string DefaultUsername = "TestUser";

        private IPrincipal _originalPrincipal;
        private readonly string _username;
        private readonly string[] _roles;

        public UserScope() : this(null, null)
        { }

        public UserScope(string[] roles) : this(null, roles)
        { }

        public UserScope(string username, string[] roles)
        {
            _roles = roles;
            _username = username;
            ReplacePrincipal();
        }

        private void ReplacePrincipal()
        {
            _originalPrincipal = CurrentPrincipal;
            if (IsAnonymous())
            {
                CurrentPrincipal = new GenericPrincipal(new GenericIdentity(string.Empty), new string[] { });
            }
            else
            {
                var identity = new GenericIdentity(_username ?? DefaultUsername);
                CurrentPrincipal = new GenericPrincipal(identity, _roles ?? new string[] { });
            }
        }

        private bool IsAnonymous()
        {
            return string.IsNullOrEmpty(_username) && (_roles == null || _roles.Length == 0);
        }

        public string Name { get { return _username; } }

        public void Dispose()
        {
            CurrentPrincipal = _originalPrincipal;
            _originalPrincipal = null;
        }

        /// <summary>
        /// Create a new scope for authenticated user.
        /// </summary>
        /// <returns>Instance of UserScope</returns>
        public static UserScope Authenticated()
        {
            return new UserScope(DefaultUsername, null);
        }

        /// <summary>
        /// Create a new scope for anonymous user.
        /// </summary>
        /// <returns>Instance of UserScope</returns>
        public static UserScope Anonymous()
        {
            return new UserScope();
        }

        /// <summary>
        /// Create a scope for unique user. Useful for testing user data.
        /// </summary>
        /// <returns>Instance of UserScope</returns>
        public static UserScope Unique()
        {
            return new UserScope(Guid.NewGuid().ToString(), null);
        }

        /// <summary>
        /// Create a new scope for administrator.
        /// </summary>
        /// <returns>Instance of UserScope</returns>
        public static UserScope Administrator()
        {
            return new UserScope("Administrator", new[] { "WebAdmins", "Administrators" });
        }

        /// <summary>
        /// Create a new scope for editor.
        /// </summary>
        /// <returns>Instance of UserScope</returns>
        public static UserScope Editor()
        {
            return new UserScope("Editor", new[] { "WebEditors" });
        }

        private IPrincipal CurrentPrincipal
        {
            get => Thread.CurrentPrincipal;
            set => Thread.CurrentPrincipal = value;
        }
    }
}
