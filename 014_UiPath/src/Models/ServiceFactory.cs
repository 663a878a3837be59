/*
 * Locates and configures the connection to the local robot service. A lazily created single
 * instance holds the path of UiRobot.exe beside the running assembly, can start that program with
 * --service, and reports its exit through OnServiceClosed. RetrieveServiceEndpoint builds a WCF
 * client endpoint by reading the services, bindings and behaviors sections of UiRobot.exe's own
 * configuration file. GetDuplexProxy instead picks a duplex endpoint name from the current
 * application's client configuration. The proxies call RetrieveServiceEndpoint from their
 * Initialize methods.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using UiPath.Shared;

namespace UiPath.Models
{
    public class ServiceFactory
    {
        public const string UiRobotAppName = "UiRobot.exe";
        public const string DefaultDnsIdentity = "localhost";
        public const string DefaultDuplexClientEndpoint = "DefaultDuplexEndpoint";
        public const string DefaultStandardClientEndpoint = "StandardClient";
        public const string DefaultDuplexEndpointAddress = "net.pipe://localhost/UiPath/service/duplex/agent";
        /// <summary>
        /// Name of the service element that GetEndpoint looks up in UiRobot.exe's configuration;
        /// the proxies pass it on every call.
        /// </summary>
        public const string DefaultServiceName = "UiPath.Broker.UiPathRemote";

        private const string COM_INSTALL_PATH_REGISTRY_KEY = @"TypeLib\{1F452EBA-4528-4868-920F-303361A74711}\1.0\HELPDIR";
        private const string UI_PATH_SUBFOLDER = "UiPath";

        private string UiRobotAppPath;
        public string RuntimeFolder { get; set; }

        /// <summary>
        /// Windows service name checked by IsServiceInstalled; it is separate from
        /// DefaultServiceName, which names a configuration element.
        /// </summary>
        public static string RobotServiceName
        {
            get { return "UiRobotSvc"; }
        }

        /// <summary>
        /// Any failure while listing the installed services is logged as a warning and reported as
        /// not installed.
        /// </summary>
        public static bool IsServiceInstalled
        {
            get
            {
                try
                {
                    return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == RobotServiceName) != null;
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("IsServiceInstalled exception : " + e.Message);
                    return false;
                }
            }
        }

        static ServiceFactory instance;

        public delegate void ClosedHandler(Exception exception = null);

        public event ClosedHandler OnServiceClosed;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static ServiceFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ServiceFactory();
                }

                return instance;
            }
        }

        /// <summary>
        /// UiRobot.exe is expected in the same folder as the executing assembly, and every
        /// configuration lookup below reads that executable's .config file.
        /// </summary>
        private ServiceFactory()
        {
            UiRobotAppPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), UiRobotAppName);
        }

        /// <summary>
        /// Launches UiRobot.exe --service without waiting for it. The Exited handler is attached
        /// before Start so that an early exit is still reported. A missing file or a false return
        /// from Start throws.
        /// </summary>
        public void StartService()
        {
            if (!File.Exists(UiRobotAppPath))
            {
                throw new Exception("Unable to find UiRobot application");
            }

            var robot = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = UiRobotAppPath,
                    Arguments = "--service"
                }
            };

            AddExitedHandler(robot, "UiRobot");

            if (!robot.Start())
            {
                throw new Exception("Unable to start agent");
            }
        }

        /// <summary>
        /// EnableRaisingEvents must be true for Process.Exited to fire. When someone is subscribed,
        /// the handler raises OnServiceClosed on every exit. The exception it passes has an empty
        /// message for exit code 0, and for example "Service closed with exit code 3" otherwise.
        /// Any error inside the handler is swallowed.
        /// </summary>
        private void AddExitedHandler(Process launchedProcess, string processName)
        {
            launchedProcess.EnableRaisingEvents = true;
            launchedProcess.Exited += (sender, args) =>
            {
                try
                {
                    if (OnServiceClosed == null)
                    {
                        return;
                    }

                    var launchedProc = sender as Process;
                    if (launchedProc == null)
                    {
                        return;
                    }

                    string message = string.Empty;

                    if (launchedProc.ExitCode != 0)
                    {
                        message = $"Service closed with exit code {launchedProc.ExitCode}";
                    }

                    OnServiceClosed?.Invoke(new Exception(message));
                }
                catch { }
            };
        }

        /// <summary>
        /// A non-blank name is used as is. Otherwise the application's own
        /// system.serviceModel/client section is scanned, and the first endpoint whose contract is
        /// the full name of IUiPathRemoteDuplexContract is chosen. An unreadable or empty section,
        /// or no match, falls back to the parameterless proxy.
        /// </summary>
        public UiPathDuplexProxy GetDuplexProxy(string endpointName = null)
        {
            if (!string.IsNullOrWhiteSpace(endpointName))
            {
                return new UiPathDuplexProxy(endpointName);
            }

            string duplexEndpointName = null;

            System.ServiceModel.Configuration.ClientSection clientSection;

            try
            {
                clientSection = (System.ServiceModel.Configuration.ClientSection)System.Configuration.ConfigurationManager.GetSection("system.serviceModel/client");

            }
            catch
            {
                clientSection = null;
            }

            if (clientSection == null || clientSection.Endpoints.Count == 0)
            {
                return new UiPathDuplexProxy();
            }

            foreach (var item in clientSection.Endpoints)
            {
                var endpoint = item as System.ServiceModel.Configuration.ChannelEndpointElement;

                if (endpoint == null)
                {
                    continue;
                }

                if (endpoint.Contract == typeof(IUiPathRemoteDuplexContract).FullName)
                {
                    duplexEndpointName = endpoint.Name;
                    break;
                }
            }

            if (string.IsNullOrWhiteSpace(duplexEndpointName))
            {
                return new UiPathDuplexProxy();
            }

            return new UiPathDuplexProxy(duplexEndpointName);
        }

        /// <summary>
        /// Builds an endpoint for contractType, named endpointName, from the matching endpoint of
        /// service serviceName in UiRobot.exe's configuration, copying its binding, address and
        /// behaviors. GetEndpoint throws InvalidOperationException when the service or the endpoint
        /// is not configured.
        /// </summary>
        public System.ServiceModel.Description.ServiceEndpoint RetrieveServiceEndpoint(bool localEndpoint, Type contractType, string endpointName, string serviceName)
        {
            System.ServiceModel.Description.ServiceEndpoint endpoint = null;

            endpoint = new System.ServiceModel.Description.ServiceEndpoint(System.ServiceModel.Description.ContractDescription.GetContract(contractType))
            {
                Name = endpointName
            };

            System.ServiceModel.Configuration.ServiceEndpointElement selectedServiceEndpoint = GetEndpoint(endpoint.Name, serviceName);
            endpoint.Binding = ResolveBinding(selectedServiceEndpoint.Binding);

            if (endpoint.Binding.GetType().Equals(typeof(System.ServiceModel.NetNamedPipeBinding)))
            {
                var uri = localEndpoint ? new Uri($"{selectedServiceEndpoint.Address}/{Environment.UserName}") : selectedServiceEndpoint.Address;

                endpoint.Address = new System.ServiceModel.EndpointAddress(
                    uri,
                    System.ServiceModel.EndpointIdentity.CreateDnsIdentity(DefaultDnsIdentity));
            }
            else
            {
                endpoint.Address = new System.ServiceModel.EndpointAddress(selectedServiceEndpoint.Address);
            }

            if (!string.IsNullOrWhiteSpace(selectedServiceEndpoint.BehaviorConfiguration))
            {
                // resolve behaviors too
                var behaviors = ResolveEndpointBehavior(selectedServiceEndpoint.BehaviorConfiguration);

                if (behaviors != null)
                {
                    foreach (var behavior in behaviors)
                    {
                        endpoint.EndpointBehaviors.Add(behavior);
                    }
                }
            }

            return endpoint;
        }

        /// <summary>
        /// The name passed in is the endpoint's binding type name. The first configured binding of
        /// the matching collection supplies the settings, which are applied to a new instance of
        /// that binding type. Returns null when no collection matches.
        /// </summary>
        private System.ServiceModel.Channels.Binding ResolveBinding(string name)
        {
            foreach (System.ServiceModel.Configuration.BindingCollectionElement bce in GetBindingsSection().BindingCollections)
            {
                if (bce.BindingName != name)
                {
                    continue;
                }
                System.ServiceModel.Configuration.IBindingConfigurationElement bindingConfiguration = bce.ConfiguredBindings[0];
                var bindingToConfigure = (System.ServiceModel.Channels.Binding)Activator.CreateInstance(bce.BindingType);
                bindingToConfigure.Name = bindingConfiguration.Name;
                bindingConfiguration.ApplyConfiguration(bindingToConfigure);

                return bindingToConfigure;
            }

            return null;
        }

        private System.ServiceModel.Configuration.BindingsSection GetBindingsSection()
        {
            // OpenExeConfiguration takes the executable path and loads its .config file; each
            // section getter reopens it.
            var config = ConfigurationManager.OpenExeConfiguration(UiRobotAppPath);
            var group = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config);
            return group.Bindings;
        }

        private System.ServiceModel.Configuration.BehaviorsSection GetBehaviorsSection()
        {
            var config = ConfigurationManager.OpenExeConfiguration(UiRobotAppPath);
            var group = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config);
            return group.Behaviors;
        }

        /// <summary>
        /// Only the first endpoint behavior configuration is considered. If its name matches, every
        /// extension element in it becomes an IEndpointBehavior; otherwise null is returned and no
        /// behaviors are added.
        /// </summary>
        private List<System.ServiceModel.Description.IEndpointBehavior> ResolveEndpointBehavior(string name)
        {
            var bSection = GetBehaviorsSection();

            List<System.ServiceModel.Description.IEndpointBehavior> list = new List<System.ServiceModel.Description.IEndpointBehavior>();

            if (bSection.EndpointBehaviors.Count > 0 && bSection.EndpointBehaviors[0].Name == name)
            {
                foreach (System.ServiceModel.Configuration.BehaviorExtensionElement be in bSection.EndpointBehaviors[0])
                {
                    // CreateBehavior is not public on BehaviorExtensionElement, so it is invoked
                    // through reflection.
                    var behavior = be.GetType().InvokeMember("CreateBehavior",
                            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod, null, be, null);
                    list.Add((System.ServiceModel.Description.IEndpointBehavior)behavior);
                }

                return list;
            }

            return null;
        }

        /// <summary>
        /// Finds the service element named serviceName, then its endpoint named name, taking the
        /// first match in each list.
        /// </summary>
        private System.ServiceModel.Configuration.ServiceEndpointElement GetEndpoint(string name, string serviceName)
        {
            var config = ConfigurationManager.OpenExeConfiguration(UiRobotAppPath);
            var group = System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config);
            var sSection = group.Services;

            if (sSection == null || sSection.Services == null)
            {
                throw new InvalidOperationException("Service is not configured");
            }

            System.ServiceModel.Configuration.ServiceElement selectedServiceElement = null;

            foreach (System.ServiceModel.Configuration.ServiceElement se in sSection.Services)
            {
                if (se.Name != serviceName)
                {
                    continue;
                }

                selectedServiceElement = se;
                break;
            }

            if (selectedServiceElement == null || selectedServiceElement.Endpoints == null)
            {
                throw new InvalidOperationException("Service is not configured");
            }

            System.ServiceModel.Configuration.ServiceEndpointElement selectedServiceEndpoint = null;

            foreach (System.ServiceModel.Configuration.ServiceEndpointElement see in selectedServiceElement.Endpoints)
            {
                if (see.Name != name)
                {
                    continue;
                }

                selectedServiceEndpoint = see;
                break;
            }

            if (selectedServiceEndpoint == null)
            {
                throw new InvalidOperationException("Requested Endpoint is not configured");
            }

            return selectedServiceEndpoint;
        }
    }
}
