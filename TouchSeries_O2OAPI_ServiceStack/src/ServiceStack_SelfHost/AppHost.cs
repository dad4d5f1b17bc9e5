/*
 * Self-hosts the API: the constructor names the service and points it at the services' assembly,
 * and Configure wires everything up in a fixed order. Logging and AppSettings come first because
 * the error handler, the API key provider and the database setup all read them. Next come the
 * plugins, request logging and OpenAPI. Then settings are validated and authentication, the SQL
 * Server connection factory, validators and the licence manager are registered, and last the
 * evaluation limit filter is installed. The database step also seeds a default user and queues API
 * key generation to run after the host has initialised.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Funq;
using Newtonsoft.Json;
using ServiceStack;
using ServiceStack.Api.OpenApi;
using ServiceStack.Auth;
using ServiceStack.Caching;
using ServiceStack.Configuration;
using ServiceStack.Data;
using ServiceStack.Host;
using ServiceStack.IO;
using ServiceStack.Logging;
using ServiceStack.Logging.NLogger;
using ServiceStack.OrmLite;
using ServiceStack.OrmLite.SqlServer;
using ServiceStack.Text;
using ServiceStack.Validation;
using ServiceStack.Web;
using ServiceStack_SelfHost.ServiceInterface;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Validators;
using TouchSeries_O2OAPI_ServiceStack.lib;
using TouchSeries_O2OAPI_ServiceStack.lib.License;

namespace ServiceStack_SelfHost
{
    public class AppHost : AppSelfHostBase
    {
        /// <summary>
        /// Assigned only in AddBasicAuthentication; CreateUser writes through it, so it must be set
        /// first.
        /// </summary>
        private InMemoryAuthRepository userRep;
        /// <summary>
        /// Credentials of the single in-memory account that AddBasicAuthentication creates.
        /// </summary>
        private string _Username = "apiuser";
        private string _Password = "<BASIC_AUTH_PASSWORD>";
        /// <summary>
        /// The host looks for service implementations in the assembly passed to the base class.
        /// </summary>
        public AppHost()
            : base("TouchPOS O2O API", typeof(MyServices).Assembly)
        {
        }


        public override void Configure(Funq.Container container)
        {
            // These two values only feed ServiceName.
            var majorVersion = "2023.1";
            var build = "0001";
            ServiceName = $"TouchPOS O2O API {majorVersion} Build {build}";

            // Runs first because it replaces AppSettings and sets the log factory that the handler
            // below and later steps rely on.
            ConfigureNLogger();

            // Handles exceptions raised outside normal service handling: logs the request,
            // response, operation name and exception as one JSON string, then writes the error
            // body.
            UncaughtExceptionHandlers.Add((req, res, operationName, ex) =>
            {
                var log = LogManager.LogFactory.GetLogger("AppHost.UncaughtExceptionHandlers");
                var json = new
                {
                    request = req.ToSafeJson(),
                    response = res.ToSafeJson(),
                    operationName = operationName,
                    exception = ex
                };

                var jsonString = JsonConvert.SerializeObject(json);

                log.Error("UncaughtExceptionHandlers:" + jsonString, ex);

                res.WriteErrorBody(ex);

                // if you don't want any other handlers to write a response, then end the response
                // if you don't end the response, other error handlers will be called
                res.EndRequest(skipHeaders: true);

            });
            //Register your services here with Plugins.Add():
            Plugins.Add(new ServiceStack.Admin.AdminFeature()); //registers the /admin-ui Admin UIs
            // AutoQuery caps each query at 100 rows, whatever limit a client asks for.
            Plugins.Add(new AutoQueryFeature { MaxLimit = 100 });
            Plugins.Add(new PostmanFeature()); //Auto-generates Postman collection for registered Services
            Plugins.Add(new CorsFeature());

            Plugins.Add(new ValidationFeature());

            #region ---------------------- APILog -----------------------------

            //Get API Log For File Based
            Plugins.Add(new RequestLogsFeature
            {
                RequestLogger = new CsvRequestLogger
                (
                    files: new FileSystemVirtualFiles(HostContext.Config.WebHostPhysicalPath),
                    requestLogsPattern: "requestlogs/{year}-{month}/{year}-{month}-{day}.csv",
                    errorLogsPattern: "requestlogs/{year}-{month}/{year}-{month}-{day}-errors.csv",
                    flushInterval: TimeSpan.FromSeconds(10)
                ),
                EnableErrorTracking = true,
                EnableRequestBodyTracking = true,
                EnableResponseTracking = true,
                RequiredRoles = new[] { RoleNames.Admin },
            });
            // Request logs go to one CSV per day, plus a separate errors CSV, under year-month
            // folders below the host's physical path, and are flushed every 10 seconds with
            // request and response bodies; only the Admin role can read them through the link
            // added here.
            GetPlugin<MetadataFeature>().AddPluginLink("RequestLogs/", "Request Logs");

            #endregion ----------------------------------------------------------

            // Advertises both Basic and Bearer security schemes in the generated OpenAPI
            // description.
            Plugins.Add(new OpenApiFeature
            {
                UseBasicSecurity = true,
                UseBearerSecurity = true,
            });
            // Runs before the authentication and database steps, which read these settings.
            AppSettingValidation.GetInstance().ValidateAppSettingValues();
            AddApikeyAuthentication();
            MSSQLServerDBConfiguration(container);
            #region ------------  Service Stack Customized Validator -----------------
            // Registers every validator found in the assembly of each given type.
            container.RegisterValidators(typeof(CreateCashSaleMRequestValidator).Assembly);
            container.RegisterValidators(typeof(CreateDirectCashSalesRequestValidator).Assembly);
            // Registered as one shared instance.
            container.Register<IOrder_MasterValidator>(new Order_MasterValidator());

            #endregion -------------------------------------------------------------
            RegisterLicenseManager();

            var evalChecking = new GlobalRequestFilterEvaluationChecking(this);
            evalChecking.RegisterGlobalFilterEvalutionLimitation();
        }

        private void ConfigureNLogger()
        {

            // NLog.config is looked up next to the executable, not in the working directory.
            var path = Application.StartupPath;

            // The same NLog.config is also read as a space-separated key/value settings source,
            // ranked after environment variables and before the config file's appSettings; a key
            // found in several sources takes the first value.
            string configPath = path + "/NLog.config";
            //Configure Logging
            AppSettings = new MultiAppSettings(
                new EnvironmentVariableSettings(), // override Web.Config appSettings
                new TextFileSettings(configPath, " "),

                new AppSettings() // fallback to Web.Config <appSettings />
            );

            // Set after AppSettings, and loggers are obtained only after this line, so they come
            // from NLog.
            LogManager.LogFactory = new NLogFactory();
            var log = LogManager.LogFactory.GetLogger("AppHost");
            log.Debug("Starting Application and its logger.");
        }

        /// <summary>
        /// Accepts both API keys and Basic credentials; RequireSecureConnection false lets API keys
        /// arrive over plain HTTP, and a null HtmlRedirect gives unauthenticated requests a 401
        /// rather than a redirect.
        /// </summary>
        private void AddApikeyAuthentication()
        {
            //This are for authetication
            Plugins.Add(new AuthFeature(() => new AuthUserSession(), // AuthUserSesion is the custom user session
            new IAuthProvider[] {
                new ApiKeyAuthProvider(AppSettings) {RequireSecureConnection = false},
                new BasicAuthProvider()
            }) { HtmlRedirect = null });
        }

        /// <summary>
        /// Sets up Basic and HS256 JWT providers over an in-memory user store that holds the single
        /// account from the fields above.
        /// </summary>
        private void AddBasicAuthentication(Container container)
        {
            // Computed before the plugin is built, because the JWT provider takes the key in its
            // initializer.
            var key = GetAuthKeyBase64AsByte();

            Plugins.Add(new AuthFeature(() => new AuthUserSession(), // AuthUserSesion is the custom user session
            new IAuthProvider[] {
                new BasicAuthProvider(),
                new JwtAuthProvider(AppSettings)
                {
                    AuthKey = key,
                    RequireSecureConnection = false,
                    HashAlgorithm = "HS256"
                }
            }));

            container.Register<MemoryCacheClient>(new MemoryCacheClient());
            userRep = new InMemoryAuthRepository();
            container.Register<IAuthRepository>(userRep);
            // Removes any earlier id 1 entry first, so the account is recreated with the current
            // credentials.
            userRep.DeleteUserAuth(1);
            CreateUser(1, _Username, null, _Password, roles: new List<string> { "JWT" }, permissions: new List<string> { "ALL" });
        }

        /// <summary>
        /// The key is the UTF-8 bytes of the Base64 text of the JwtToken setting, not the decoded
        /// bytes: for a setting "ab" the Base64 text is "YWI=", so the key is the four bytes of
        /// those characters.
        /// </summary>
        private byte[] GetAuthKeyBase64AsByte()
        {
            string JwtToken = AppSettings.Get<string>("JwtToken");
            string base64EncodeString = Base64Encode(JwtToken);
            var keyBytes = Encoding.UTF8.GetBytes(base64EncodeString);

            return keyBytes;
        }

        /// <summary>
        /// Encoding.UTF8.GetBytes throws ArgumentNullException on null, so a missing JwtToken
        /// setting fails here.
        /// </summary>
        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        private void CreateUser(int id, string username, string email, string password, List<string> roles = null, List<string> permissions = null)
        {
            string hash;
            string salt;
            // SaltedHash produces the hash and salt stored on the UserAuth; the plain password is
            // passed to CreateUserAuth as well.
            new SaltedHash().GetHashAndSaltString(password, out hash, out salt);

            userRep.CreateUserAuth(new UserAuth
            {
                Id = id,
                DisplayName = "BasicAuthAccount",
                Email = email ?? "BasicAuth@api-host.example",
                UserName = username,
                FirstName = "FirstName",
                LastName = "LastName",
                PasswordHash = hash,
                Salt = salt,
                Roles = roles,
                Permissions = permissions,
            }, password);
        }

        private void MSSQLServerDBConfiguration(Container container)
        {
            // The TouchO2O entry must exist among the connection strings; if it is missing, the
            // indexer returns null and ToString throws.
            string connString = System.Configuration.ConfigurationManager.ConnectionStrings["TouchO2O"].ToString();
            // ProviderName picks the OrmLite dialect by exact, case-sensitive match; any other
            // value, including an empty one, falls back to the generic SqlServerDialect.
            string dialectProvider = System.Configuration.ConfigurationManager.ConnectionStrings["TouchO2O"].ProviderName;

            if (dialectProvider == "SqlServer2017Dialect")
            {
                container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(connString, SqlServer2017Dialect.Provider));

            }
            else if (dialectProvider == "SqlServer2016Dialect")
            {
                container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(connString, SqlServer2016Dialect.Provider));

            }
            else if (dialectProvider == "SqlServer2014Dialect")
            {
                container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(connString, SqlServer2014Dialect.Provider));

            }
            else if (dialectProvider == "SqlServer2012Dialect")
            {
                container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(connString, SqlServer2012Dialect.Provider));
            }
            else if (dialectProvider == "SqlServer2008Dialect")
            {
                container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(connString, SqlServer2008Dialect.Provider));
            }
            else
            {
                container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(connString, SqlServerDialect.Provider));
            }
            // Seeding the default user happens after the connection factory registration above and
            // receives the same container.
            var smartApiInitializer = new SmartUserAPI_Initializer(AppSettings);
            smartApiInitializer.AddDefaultUserInDB(container);

            // Deferred to AfterInitCallbacks, which run once host initialisation has finished, so
            // key generation sees the fully configured host.
            AfterInitCallbacks.Add(Host => APIKeyHelper.GetInstance().GenerateAPIKeyForNewUser());
        }

        /// <summary>
        /// A registration failure is reported in a message box, and startup continues without the
        /// licence manager.
        /// </summary>
        private void RegisterLicenseManager()
        {
            try
            {
                Container.Register<ServiceModel.POCO.ISmartLicenseManager>(new SmartLicenseManager());
            }
            catch (Exception ex)
            {
                MessageBox.Show($"License Manager Error: {ex.Message}", "License Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
