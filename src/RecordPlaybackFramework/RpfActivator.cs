using System;
using System.Collections;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.IO;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// A class to load the RPF components in an app domain.
    /// </summary>
    [Serializable]
    internal sealed class RpfActivator
    {
        /// <summary>
        /// The object to hold the reference to the RPF Application Domain.
        /// </summary>
        [NonSerialized]
        private AppDomain _rpfAppDomain;

        /// <summary>
        /// Keeps a reference to the currently executing assembly.
        /// </summary>
        private Assembly _rpfAssembly;

        /// <summary>
        /// This is the instance of the RpfRecorder we get from the other app domain.
        /// </summary>
        private RpfRecorder _rpfRecorder;

        /// <summary>
        /// This function creates the Application Domain for RPF solution and sets our 
        /// security level. This Application Domain is where the recording is done from.
        /// </summary>
        private void CreateRPFAppDomain(bool loadUIAFiles)
        {
            // Defines projects' reference files strong names, which are set in the isolated domain
            _rpfAssembly = Assembly.GetExecutingAssembly();

            // Isolated domain sets these permissions to projects' reference files
            byte[] UIAblob = null;
            StrongNamePublicKeyBlob UIAKeyBlob = null;
            StrongNameMembershipCondition UIAsnmc = null;
            if (loadUIAFiles)
            {
                // only set strong name if the file exists
                try
                {
                    UIAblob = Assembly.Load("UIAutomationClient").GetName().GetPublicKey();
                    UIAKeyBlob = new StrongNamePublicKeyBlob(UIAblob);
                    UIAsnmc = new StrongNameMembershipCondition(UIAKeyBlob, null, null);
                }
                catch (FileNotFoundException)
                {
                    // do nothing, since we know the file might not exist
                }
            }

            byte[] mscorlibblob = Assembly.Load("mscorlib").GetName().GetPublicKey();
            StrongNamePublicKeyBlob mscorlibKeyBlob = new StrongNamePublicKeyBlob(mscorlibblob);
            StrongNameMembershipCondition mscorlibsnmc = new StrongNameMembershipCondition(mscorlibKeyBlob, null, null);

            byte[] rpfDllblob = _rpfAssembly.GetName().GetPublicKey();
            StrongNamePublicKeyBlob rpfDllKeyBlob = new StrongNamePublicKeyBlob(rpfDllblob);
            StrongNameMembershipCondition rpfDllsnmc = new StrongNameMembershipCondition(rpfDllKeyBlob, null, null);
            
            // Creates the security level for this isolated application domain and assigns it to our application domain
            AppDomainSetup myDomainSetup = new AppDomainSetup();

            //We don't reference anything but whats in our basedirectory, so this is what should be passedin.
            myDomainSetup.ApplicationBase = _rpfAssembly.Location.Substring(0, _rpfAssembly.Location.LastIndexOf(Path.DirectorySeparatorChar));


            _rpfAppDomain = AppDomain.CreateDomain("RPFAppDomain", null, myDomainSetup);

            // Creates code groups that are based on the conditions that we defined above. Then, assigns to each code group the corresponding permission that we defined
            PolicyLevel policyLevel = PolicyLevel.CreateAppDomainLevel();
            PermissionSet uiPermSet = new PermissionSet(PermissionState.None);

            // Workaround- needed to listen to Records SendWMQuit. by default, fulltrust doesn't seem to include reflectionpermission
            uiPermSet.AddPermission(new ReflectionPermission(PermissionState.Unrestricted));

            //Was needed when UTC process wasn't a WindowsForms App
            uiPermSet.AddPermission(new UIPermission(PermissionState.Unrestricted));

            CodeGroup rpfDllUnderCodeGroup = new UnionCodeGroup(new AllMembershipCondition(), new PolicyStatement(uiPermSet));

            CodeGroup uiCAssemblyUnderCodeGroup = null;
            if (null != UIAsnmc)
            {
                uiCAssemblyUnderCodeGroup = new UnionCodeGroup(UIAsnmc, new PolicyStatement(new PermissionSet(PermissionState.Unrestricted), PolicyStatementAttribute.Exclusive));
            }
            CodeGroup rpfDllUnderCodeGroup_noInheritance = new UnionCodeGroup(rpfDllsnmc, new PolicyStatement(new PermissionSet(PermissionState.Unrestricted), PolicyStatementAttribute.Nothing));
            CodeGroup mscorlibUnderCodeGroup = new UnionCodeGroup(mscorlibsnmc, new PolicyStatement(new PermissionSet(PermissionState.Unrestricted), PolicyStatementAttribute.Nothing));

            if (null != uiCAssemblyUnderCodeGroup)
            {
                rpfDllUnderCodeGroup.AddChild(uiCAssemblyUnderCodeGroup);
            }

            rpfDllUnderCodeGroup.AddChild(rpfDllUnderCodeGroup_noInheritance);
            rpfDllUnderCodeGroup.AddChild(mscorlibUnderCodeGroup);

            policyLevel.RootCodeGroup = rpfDllUnderCodeGroup;
        }

        /// <summary>
        /// The actual function to create an Application Domain and load 4 components in it. 
        /// </summary>
        /// <param name="collectors">An array of all the collectors we are loading. If any are invalid, this
        /// method will throw.</param>
        /// <param name="aggregator">If this is non-null, the aggregator the user wants loaded. If it isn't
        /// an IRpfAggregator or it isn't found, this method will throw.</param>
        /// <param name="codeGenerator">If this is non-null, the code generator the user wants loaded. If it
        /// isn't an IRpfCodeGenerator or it isn't found, this method will throw.</param>
        private void InitializeRPF(
            Assembly[] collectors,
            Assembly aggregator,
            Assembly codeGenerator,
            bool loadUIAFiles)
        {
            ArrayList loadedCollectors = new ArrayList();
            IRpfAggregator loadedAggregator = null;
            IRpfCodeGenerator loadedCodeGenerator = null;     

            CreateRPFAppDomain(loadUIAFiles);

            byte[] rpfDllblob = Assembly.GetExecutingAssembly().GetName().GetPublicKey();

            //Initialize collectors
            foreach (Assembly collector in collectors)
            {
                Type[] types = collector.GetTypes();
                foreach (Type t in types)
                {
                    //We have to use typename here because even though the type was defined in both DLLs,
                    //.net doesn't think the types are the same because they are defined in different
                    //app domains.
                    if (null != t.GetInterface(typeof(IRpfCollector).ToString())
                        && t.BaseType == typeof(MarshalByRefObject))
                    {
                        //Create a classInstance in another domain and unwrap it.
                        IRpfCollector classInstance = (IRpfCollector)_rpfAppDomain.CreateInstanceAndUnwrap(collector.FullName, t.ToString());

                        //Give it to the instanceArray.
                        loadedCollectors.Add(classInstance);
                    }
                }
            }

            //Load the aggregator.
            if (null != aggregator)
            {
                Type[] types = aggregator.GetTypes();
                foreach (Type t in types)
                {
                    //Get an instance of the aggregator.
                    if (null != t.GetInterface(typeof(IRpfAggregator).ToString())
                        && t.BaseType == typeof(MarshalByRefObject))
                    {
                        loadedAggregator = (IRpfAggregator)_rpfAppDomain.CreateInstanceAndUnwrap(aggregator.FullName, t.ToString());
                        break;
                    }
                }
            }

            //Load the code generator
            if (null != codeGenerator)
            {
                Type[] types = codeGenerator.GetTypes();

                foreach (Type t in types)
                {
                    //Get an instance of the codeGenerator.
                    if (null != t.GetInterface(typeof(IRpfCodeGenerator).ToString()) &&
                        t.BaseType == typeof(MarshalByRefObject))
                    {
                        byte[] codGenblob = codeGenerator.GetName().GetPublicKey();

                        bool isMatch = true;

                        //It should at least have a key blob if its signed
                        if (rpfDllblob.Length == codGenblob.Length)
                        {
                            for (int i = 0; i < codGenblob.Length; i++)
                            {
                                if (rpfDllblob[i] != codGenblob[i])
                                {
                                    isMatch = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            isMatch = false;
                        }

                        //But if its the same, we can load it into our domain because it grants us the same permissions.
                        //This keeps this from breaking for CD UIA generation.
                        if (true == isMatch)
                        {
                            loadedCodeGenerator = (IRpfCodeGenerator)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(codeGenerator.FullName, t.ToString());
                            break;
                        }
                        else
                        {
                            loadedCodeGenerator = (IRpfCodeGenerator)_rpfAppDomain.CreateInstanceAndUnwrap(codeGenerator.FullName, t.ToString());
                            break;
                        }
                    }
                }
            }

            //Load the RpfRecorder, which loads the collectors, aggregator, etc...
            _rpfRecorder = (RpfRecorder)_rpfAppDomain.CreateInstanceAndUnwrap(_rpfAssembly.FullName, typeof(RpfRecorder).ToString());
            _rpfRecorder.InitializeRPFComponents(loadedCollectors, loadedAggregator, loadedCodeGenerator);
        }

        /// <summary>
        /// Initializes a new instance of the RpfActivator class that loads the collectors.
        /// </summary>
        /// <param name="collectors">The collectors to be loaded.</param>
        public RpfActivator(
            Assembly[] collectors,
            bool loadUIAFiles)
        {
            InitializeRPF(collectors, null, null, loadUIAFiles);
        }

        /// <summary>
        /// Initializes a new instance of the RpfActivator class that loads the collectors
        /// and an aggregator.
        /// </summary>
        /// <param name="collectors">The collectors to be loaded.</param>
        /// <param name="aggregator">The aggregator to be loaded.</param>
        public RpfActivator(
            Assembly[] collectors,
            Assembly aggregator,
            bool loadUIAFiles)
        {
            InitializeRPF(collectors, aggregator, null, loadUIAFiles);
        }

        /// <summary>
        /// Initializes a new instance of the RpfActivator class that loads the collectors,
        /// an aggregator and a code generator.
        /// </summary>
        /// <param name="collectors">The collectors to be loaded.</param>
        /// <param name="aggregator">The aggregator to be loaded.</param>
        /// <param name="codeGenerator">The code generator to be loaded.</param>
        public RpfActivator(
            Assembly[] collectors,
            Assembly aggregator,
            Assembly codeGenerator,
            bool loadUIAFiles)
        {
            InitializeRPF(collectors, aggregator, codeGenerator, loadUIAFiles);
        }

        /// <summary>
        /// Gets the RPF Recorder.
        /// </summary>
        public RpfRecorder RpfRecorder
        {
            get { return _rpfRecorder; }
        }

        /// <summary>
        /// Gets the RPF Application Domain the components run in.
        /// </summary>
        internal AppDomain RpfAppDomain
        {
            get { return _rpfAppDomain; }
        }
    }
}
