// Stand-in for the Plugin.Permissions package: checks and requests are answered by
// PermissionsImplementation.Answer, which the Device may set (default: every permission granted).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only three members here; the package's enum has many more, such as Location and Microphone.
    /// </summary>
    public enum Permission
    {
        Camera,
        Photos,
        Storage
    }

    /// <summary>
    /// The package also has Disabled and Restricted, which cannot arise here.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation : IPermissions
    {
        public static Func<Permission, PermissionStatus> Answer { get; set; } = permission => PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            => Task.FromResult(Answer(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (Permission permission in permissions)
                results[permission] = Answer(permission);
            return Task.FromResult(results);
        }

        // There is no settings screen here: say that it would open.
        public bool OpenAppSettings()
        {
            Console.WriteLine("settings: app");
            return true;
        }
    }
}
