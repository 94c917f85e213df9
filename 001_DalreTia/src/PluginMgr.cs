/*
 * Hosts plugin assemblies for a COM client: this AppDomainManager, reached through IClrRoot, loads
 * a .dll or runs an .exe via Start, then builds objects from the loaded dll by type name.
 * GlueVisual creates a WPF Visual, places it in a child HwndSource inside the caller's window, and
 * forwards the object's FileSelectedEventSource event to OnFileSelected, which COM sinks receive
 * through IClrEvents. The object GlueVisual creates stays in _ob, so SetProperty and GetProperty
 * act on the most recent one. Start must load a dll before TryRun, GlueVisual or CreateObject can
 * find types, and Init and Shutdown separately manage a named memory-mapped file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;


using System.Reflection;
using System.IO.MemoryMappedFiles;

namespace DalreTia
{
    /// <summary>
    /// Outgoing COM event interface named in ComSourceInterfaces; its method name matches the
    /// class's OnFileSelected event, which is how connected sinks receive file selections.
    /// </summary>
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("AA0DB7AC-6406-4CFD-82A5-1604178D8FB3")]
    public interface IClrEvents
    {
        void OnFileSelected(string filepath);
    }

    public delegate void FileSelectedHandler(string path);

    // implement the interface between the AppDomainManager and the
    // activation of applications in the plugin directory using that manager.
    // the events in the root host directory belong to the ClrRoot class.
    // this serves as a protective interface against signature changes.
    // this class, thus, can now be compiled in another language.
    [ComVisible(true)]
    [Guid("CDBCF9DA-402C-4BED-B2D3-08B8927CB5C5")]
    public interface IClrRoot
    {
        void Start(string assemblyFilename, string friendlyName);
        void Stop();
        bool TryRun(string clrType, string typeMethod);
        IntPtr GlueVisual(IntPtr handle, string name, int x, int y, int w, int h, string hosttype);
        Object CreateObject(string name);
        void SetProperty(string propName, string propVal);
        Object GetProperty(string propName);
    }


    // typelib
    [ComVisible(true)]
    [Guid("BC68B67D-DDC5-46E1-BED5-6813B4CBDBFD")]
    [ComSourceInterfaces(typeof(IClrEvents))]
    public class AppDomainManagerSupervisor : AppDomainManager, IClrRoot
    {
	    /// <summary>
	    /// Combined in GlueVisual so the HwndSource is a visible child of the caller's window, and
	    /// WS_EX_NOPARENTNOTIFY stops that child from sending creation and destruction notices to
	    /// its parent.
	    /// </summary>
	    const int WS_CHILD = 0x40000000;
	    const int WS_VISIBLE = 0x10000000;        
	    const int WS_EX_NOPARENTNOTIFY = 0x00000004;

        /// <summary>
        /// Child domain made by Start and unloaded by Stop; a second Start replaces it without
        /// unloading the first.
        /// </summary>
        AppDomain _ad = null;
        /// <summary>
        /// Set only when Start is given a path ending in ".dll"; it is the sole source of types for
        /// TryRun, GlueVisual and CreateObject.
        /// </summary>
        Assembly _assm = null;
        Type _type = null;
        /// <summary>
        /// Last object created by GlueVisual, kept for SetProperty and GetProperty; CreateObject
        /// does not change it.
        /// </summary>
        Object _ob = null;
        System.Windows.Interop.HwndSource _source = null;

        /// <summary>
        /// Created by Init and disposed by Shutdown, which the finalizer also calls.
        /// </summary>
        MemoryMappedFile _mmf = null;
        MemoryMappedViewAccessor _accessor = null;
        long _size = 0;

        ~AppDomainManagerSupervisor()
        {
            Shutdown();
        }
        public override void InitializeNewDomain(AppDomainSetup appDomainInfo)
        {
            // RegisterWithHost registers this manager with the unmanaged host that loaded the
            // runtime.
            InitializationFlags = AppDomainManagerInitializationOptions.RegisterWithHost;
        }

        void Trace(string location)
        {
            global::System.Diagnostics.Trace.WriteLine(string.Format("ADM>>> AppDom:{0}, func:{1}",
            AppDomain.CurrentDomain.FriendlyName, location));
        }
        private string _name = "mmfName";

        public AppDomainManagerSupervisor()
        {
            Trace(".ctor");

        }
        public override AppDomain CreateDomain(string friendlyName, System.Security.Policy.Evidence securityInfo, AppDomainSetup appDomainInfo)
        {
            Trace("CreateDomain");
            Trace(string.Format("AppDomain::CreateDomain({0})", friendlyName));
            AppDomain domain = base.CreateDomain(friendlyName, securityInfo, appDomainInfo);
            // Each domain made through this override reports every first-chance exception to the
            // trace output, including exceptions that are later caught.
            domain.FirstChanceException += new EventHandler<System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs>(AppDomainFirstChanceException);

            return domain;
        }
        /// <summary>
        /// Writes each first-chance exception's stack trace with Trace.WriteLine.
        /// </summary>
        public static void AppDomainFirstChanceException(object sender, global::System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            var st = new System.Text.StringBuilder();
            st.AppendLine("AppDomainFirstChanceException - First Chance Exception");
            st.AppendLine(e.Exception.StackTrace);
            global::System.Diagnostics.Trace.WriteLine(st.ToString());
        }

        // all plugins share the memory manager for allocations assigned to this AD

        // if plugins really have a need to communicate with each other, then they should load like this!
        // unse the following scheme!!
        public string Init(long size)
        {
            try
            {
                _size = size;
                _mmf = MemoryMappedFile.CreateNew(_name, _size);
                _accessor = _mmf.CreateViewAccessor();
                return _name;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Releases the view before the mapping it came from; the fields keep their references
        /// afterwards.
        /// </summary>
        public void Shutdown()
        {
            if (_accessor != null)
            {
                _accessor.Dispose();
            }
            if (_mmf != null)
            {
                _mmf.Dispose();
            }
        }
        public void Ping(int index)
        {
        }

        public void Start(string assemblyFilename, string friendlyName)
        {
            Trace("Run");

            Trace(string.Format("IsFullyTrusted = {0}", AppDomain.CurrentDomain.IsFullyTrusted.ToString()));

            // A missing file only writes a trace line, leaving _ad and _assm as they were.
            if (!File.Exists(assemblyFilename))
            {
                Trace("Application cannot be found");
                return;
            }

            var setup = new AppDomainSetup();

            // dlls in subsquent application directories can 
            // be discovered by the mef directory-catalog search
            setup.PrivateBinPathProbe = "*";
            var appBasePath = Path.GetDirectoryName(assemblyFilename);
            var appBinPath = Path.Combine(appBasePath, "bin");
            var appBinPlugins = Path.Combine(appBasePath, "plugins");

            setup.ApplicationBase = appBasePath;
            setup.PrivateBinPath = appBasePath;

            int exitCode;
            string exceptionMsg;

            try
            {
                _ad = AppDomain.CreateDomain(friendlyName, null, setup);
                exitCode = 0;

                var adm = _ad.DomainManager;
                Trace(string.Format("Run"));
                // The suffix test is case-sensitive, so a name ending in ".DLL" takes the
                // ExecuteAssembly branch.
                if (assemblyFilename.EndsWith(".dll"))
                {
                    // LoadFile loads the dll into the calling domain, not into _ad, and exitCode
                    // stays 0 on this branch.
                    _assm = Assembly.LoadFile(assemblyFilename);
                }
                else
                {
                    // Runs the entry point inside _ad and returns only when it finishes, giving
                    // back its exit code.
                    exitCode = _ad.ExecuteAssembly(assemblyFilename);
                }

                Trace(string.Format("Executed Run: ExitCode={0}", exitCode));
            }
            catch (Exception e)
            {
                // Only the inner exception's message is reported, and the text "null" is written
                // when there is no inner exception.
                exceptionMsg = string.Format("Unhandled Exception in {0}. \n\tInner: {1}", Path.GetFileNameWithoutExtension(assemblyFilename), e.InnerException == null ? "null" : e.InnerException.Message);
                Trace(exceptionMsg);
                Console.Error.WriteLine(exceptionMsg);
            }

        }

        /// <summary>
        /// Unloading the domain leaves _assm, _ob and _source untouched.
        /// </summary>
        public void Stop()
        {
            if (_ad != null)
            {
                AppDomain.Unload(_ad);
                _ad = null;
            }
        }

        /// <summary>
        /// Needs a loaded dll. The type must have a public constructor taking one int, since the 0
        /// is passed as an argument, and typeMethod a public method taking one int, which receives
        /// 123. It returns true unless an exception propagates.
        /// </summary>
        public bool TryRun(string clrType, string typeMethod)
        {
            Type typ;
            object act, obj;

            typ = _assm.GetType(clrType);
            // The constructor and method arguments here are fixed.
            act = Activator.CreateInstance(typ, 0);
            obj = typ.GetMethod(typeMethod).Invoke(act, new object[] { 123 });

            return true;
        }
        public IntPtr GlueVisual(IntPtr handle, string name, int x, int y, int w, int h, string hosttype)
        {
            // Every failure below, caught exceptions included, is reported to the caller only as
            // IntPtr.Zero.
            if (null == _assm || name == null)
            {
                return IntPtr.Zero;
            }
            try
            {
                _type = _assm.GetType(name);

                if (null == _type)
                {
                    return IntPtr.Zero;
                }

                // allow for host info regarding app,
                // terms of use, and license to be sent to this constructor.
                _ob = Activator.CreateInstance(_type, new object[1] { hosttype });
                if (null == _ob)
                {
                    return IntPtr.Zero;
                }
                // _ob already holds the new object here, so even when it is not a Visual and zero
                // is returned, SetProperty and GetProperty now act on it.
                if (!(_ob is Visual))
                {
                    return IntPtr.Zero;
                }

                // The event is found by name; if its delegate type is not FileSelectedHandler,
                // AddEventHandler throws and the catch returns zero.
                var ei = _ob.GetType().GetEvent("FileSelectedEventSource");
                if (null != ei)
                {
                    ei.AddEventHandler(_ob, new FileSelectedHandler(RaiseFileSelected));
                }

                Visual v = (Visual) _ob;

                var hwndParameters = new System.Windows.Interop.HwndSourceParameters
                {
                    WindowStyle = WS_CHILD + WS_VISIBLE,
                    ExtendedWindowStyle = WS_EX_NOPARENTNOTIFY,
                    PositionX = x,
                    PositionY = y,
                    Width = w,
                    Height = h,
                    ParentWindow = handle
                };

                // _source keeps the HwndSource alive. Each call disposes the previous one, with its
                // child window, and replaces it and the previous visual.
                if (_source != null)
                {
                    _source.Dispose();
                }
                _source = new System.Windows.Interop.HwndSource(hwndParameters);
                _source.RootVisual = v;
                // The caller gets the child window handle and can size or move it within its
                // parent.
                return _source.Handle;
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        public Object CreateObject(string name)
        {
            if (null == _assm || name == null)
            {
                return null;
            }

            Type typ = _assm.GetType(name);
            if (null == typ)
            {
                return null;
            }

            // Needs a public parameterless constructor; the result is returned without being
            // stored.
            return Activator.CreateInstance(typ, new object[0]);
        }

        public void SetProperty(string propName, string propVal)
        {
            if(_ob == null)
            {
                return;
            }

            // The value goes in as a string with no conversion, so only string-typed properties
            // accept it. A missing or read-only property is a silent no-op.
            var pi = _ob.GetType().GetProperty(propName);
            if(null != pi && pi.CanWrite)
            {
                    pi.SetValue(_ob, propVal, null);

            }
        }
        public Object GetProperty(string propName)
        {
            if(_ob == null)
            {
                return null;
            }

            // A null return cannot be told apart from a property whose value is null.
            var pi = _ob.GetType().GetProperty(propName);

            if(null != pi && pi.CanRead)
            {
                return pi.GetValue(_ob, null);
            }
            else
            {
                return null;
            }
        }

        // implement event 
        public event FileSelectedHandler OnFileSelected;

        /// <summary>
        /// Wired to the plugin object in GlueVisual; raising OnFileSelected passes the path
        /// unchanged to every subscriber, COM sinks included.
        /// </summary>
        public void RaiseFileSelected(string filepath)
        {
            // invoke method seems to act as a buffer between the raw exe and our need for interop.
            if (OnFileSelected != null)
            {
                OnFileSelected(filepath);
            }
        }

    }
}
