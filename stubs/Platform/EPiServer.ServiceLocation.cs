// A plain stand-in of the platform's types in the namespace EPiServer.ServiceLocation, written from how src/ uses them.
using System;

namespace EPiServer.ServiceLocation
{
    public static class ServiceLocator
    {
        public static IServiceProvider Current { get; set; }
    }

    public static class ServiceProviderExtensions
    {
        public static T GetInstance<T>(this IServiceProvider serviceProvider)
        {
            // An unregistered class gives null here, unlike the platform, which throws an
            // activation error.
            return (T)serviceProvider.GetService(typeof(T));
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute()
        {
        }

        public ServiceConfigurationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    public struct Injected<T>
    {
        public T Service => ServiceLocator.Current.GetInstance<T>();
    }
}
