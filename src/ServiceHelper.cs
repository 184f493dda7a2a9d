namespace PELRAFEN
{
    /// <summary>
    /// Resolves a service for code that the container does not build, such as a page made with new.
    /// </summary>
    public static class ServiceHelper
    {
        public static T GetService<T>() => IPlatformApplication.Current.Services.GetService<T>();
    }
}
