/*
 * Wraps the generated UpdateService web-service client so the application can ask for update
 * information and download update content for its product. Each asynchronous request builds a
 * fresh client, points it at the configured address and subscribes a completion handler. It then
 * passes the caller's success and error callbacks as the request's user state, and the handler
 * uses them to route the outcome. The current version sent to the service is read from an RTM
 * version attribute and converted to the service's own Version type. A blocking variant returns
 * null on any failure.
 */
using System.IO;

namespace LordeNix
{
    using LordeNix.UpdateService;
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows.Forms;
    using Version = System.Version;

    public class SoftwareUpdateService
    {
        /// <summary>
        /// Product identifier taken from resources and sent with every request.
        /// </summary>
        private static string productID = Properties.Resources.ProductID_FE_DO;
        /// <summary>
        /// Read once, when the type is initialized, so the environment variable is honoured only if
        /// set before first use; otherwise a built-in default address is used.
        /// </summary>
        private static string updateURL = Environment.GetEnvironmentVariable("LORDENIX_UPDATE_URL") ?? "http://update.example:80/SPS.Update.Services/UpdateService/";

        /// <summary>
        /// Carries one request's callbacks through the client's user state, so the shared
        /// completion handler knows whom to notify and concurrent requests do not mix.
        /// </summary>
        private class UpdateInfoEventArgs
        {
            public Action<UpdateInfo> Callback;
            public Action<Exception> ErrorCallback;

            public UpdateInfoEventArgs(Action<UpdateInfo> Callback, Action<Exception> ErrorCallback)
            {
                this.Callback = Callback;
                this.ErrorCallback = ErrorCallback;
            }
        }

        private class UpdateStreamEventArgs
        {
            public Action<Stream> Callback;
            public Action<Exception> ErrorCallback;

            public UpdateStreamEventArgs(Action<Stream> Callback, Action<Exception> ErrorCallback)
            {
                this.Callback = Callback;
                this.ErrorCallback = ErrorCallback;
            }
        }

        public static Version ApplicationVersion
        {
            get
            {
                // Traces the declaring type, the method and the version before returning it.
                Settings.Trace(String.Format("[{0}] > [{1}] - [{2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), Assembly.GetAssembly(typeof(SoftwareUpdateService)).GetName().Version.ToString()));
                // Version of the assembly containing SoftwareUpdateService, unlike the RTM
                // version, which reads Program's assembly.
                return Assembly.GetAssembly(typeof(SoftwareUpdateService)).GetName().Version;
            }
        }

        public static Version ApplicationRTMVersion
        {
            get
            {
                // Stays null when the attribute is absent or its text cannot be parsed, because
                // all exceptions are swallowed; for example "1.2" yields 1.2 with Build and
                // Revision equal to -1.
                Version result = null;
                try
                {
                    Assembly assembly = typeof(Program).Assembly;
                    SPS.Utility.Reflection.RTMVersionAttribute attribute =
                        Attribute.GetCustomAttribute(assembly, typeof(SPS.Utility.Reflection.RTMVersionAttribute))
                        as SPS.Utility.Reflection.RTMVersionAttribute;
                    if (attribute != null)
                    {
                        result = new Version(attribute.Version);
                    }
                }
                catch
                { }
                Settings.Trace(String.Format("[{0}] > [{1}] - [{2}]", MethodBase.GetCurrentMethod().DeclaringType.ToString(), MethodBase.GetCurrentMethod().ToString(), result));
                return result;
            }
        }

        public static string ProductName
        {
            get
            {
                // Null when the product attribute is missing or reading it fails.
                string result = null;
                try
                {
                    Assembly assembly = typeof(Program).Assembly;
                    AssemblyProductAttribute attribute =
                        Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))
                        as AssemblyProductAttribute;
                    if (attribute != null)
                    {
                        result = attribute.Product;
                    }
                }
                catch
                { }
                return result;
            }
        }

        /// <summary>
        /// Запрашивает информацию об обновлении.
        /// </summary>
        /// <param name="Callback">Обработчик успешного получения запроса</param>
        /// <param name="ErrorCallback">Обработчик ошибки</param>
        public void GetUpdateInfoAsync(Action<UpdateInfo> Callback, Action<Exception> ErrorCallback)
        {
            UpdateService.UpdateService srv = new UpdateService.UpdateService();
            srv.Url = updateURL;
            // The handler is attached before the call starts so that the completion event is not
            // missed.
            srv.GetUpdateInfoRTMCompleted += new GetUpdateInfoRTMCompletedEventHandler(srv_GetUpdateInfoRTMCompleted);
            try
            {
                // The version argument is null when the RTM attribute is missing. Exceptions
                // thrown while starting the call reach ErrorCallback directly, while later
                // failures arrive through the completed event.
                srv.GetUpdateInfoRTMAsync(productID,
                    GetUpdateServiceVersion(ApplicationRTMVersion),
                    new UpdateInfoEventArgs(Callback, ErrorCallback));
            }
            catch (Exception ex)
            {
                ErrorCallback(ex);
            }
        }

        void srv_GetUpdateInfoRTMCompleted(object sender, GetUpdateInfoRTMCompletedEventArgs e)
        {
            // Recovers the callbacks passed as user state for this particular request.
            UpdateInfoEventArgs state = e.UserState as UpdateInfoEventArgs;
            try
            {
                if (e.Error == null)
                {
                    // If Callback itself throws, the catch below reports that exception through
                    // ErrorCallback. An exception from ErrorCallback escapes the handler.
                    state.Callback(e.Result);
                }
                else
                {
                    state.ErrorCallback(e.Error);
                }
            }
            catch (Exception ex)
            {
                state.ErrorCallback(ex);
            }
        }

        /// <summary>
        /// Запрашивает содержимое обновления.
        /// </summary>
        /// <param name="UpdateInfo">Информация об обновлении</param>
        /// <param name="Offset">Смещение</param>
        /// <param name="Callback">Обработчик успешного получения запроса</param>
        /// <param name="ErrorCallback">Обработчик ошибки</param>
        public void GetUpdateStreamAsync(UpdateInfo UpdateInfo, long Offset, Action<Stream> Callback, Action<Exception> ErrorCallback)
        {
            UpdateService.UpdateService srv = new UpdateService.UpdateService();
            srv.Url = updateURL;
            srv.GetUpdateStreamCompleted += new GetUpdateStreamCompletedEventHandler(srv_GetUpdateStreamCompleted);
            try
            {
                // The fourth argument is true for Offset of zero or more and false for a negative
                // one; Offset -1 gives false.
                srv.GetUpdateStreamAsync(productID,
                    UpdateInfo, Offset,
                    !(Offset < 0),
                    new UpdateStreamEventArgs(Callback, ErrorCallback));
            }
            catch (Exception ex)
            {
                ErrorCallback(ex);
            }
        }

        void srv_GetUpdateStreamCompleted(object sender, GetUpdateStreamCompletedEventArgs e)
        {
            UpdateStreamEventArgs state = e.UserState as UpdateStreamEventArgs;
            try
            {
                if (e.Error == null)
                {
                    // Wraps the returned bytes in a new MemoryStream that the callback receives. A
                    // null result makes the constructor throw, which is reported through
                    // ErrorCallback.
                    state.Callback(new MemoryStream(e.Result));
                }
                else
                {
                    state.ErrorCallback(e.Error);
                }
            }
            catch (Exception ex)
            {
                state.ErrorCallback(ex);
            }
        }

        /// <summary>
        /// Запрашивает информацию об обновлении.
        /// </summary>
        public static UpdateInfo GetUpdateInfo()
        {
            // Blocks until the service answers. Any exception turns into null, so callers cannot
            // tell a failure from an empty answer.
            try
            {
                UpdateService.UpdateService srv = new UpdateService.UpdateService();
                srv.Url = updateURL;
                return srv.GetUpdateInfoRTM(productID, GetUpdateServiceVersion(ApplicationRTMVersion));
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Возвращает System.Version из Version, необходимого для сервиса обновлений.
        /// </summary>
        public static Version GetSystemVersion(UpdateService.Version Version)
        {
            // Copies all four parts; System.Version throws ArgumentOutOfRangeException if any part
            // is negative.
            return new Version(Version._Major, Version._Minor, Version._Build, Version._Revision);
        }

        /// <summary>
        /// Возвращает Version, необходимый для сервиса обновлений, из System.Version.
        /// </summary>
        public static UpdateService.Version GetUpdateServiceVersion(Version Version)
        {
            // A null input yields null. Otherwise all four parts are copied unchanged, including
            // the -1 that System.Version reports for unspecified Build or Revision.
            UpdateService.Version version = null;
            if (Version != null)
            {
                version = new UpdateService.Version();
                version._Major = Version.Major;
                version._Minor = Version.Minor;
                version._Build = Version.Build;
                version._Revision = Version.Revision;
            }
            return version;
        }
    }
}
