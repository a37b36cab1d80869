using System;
using System.Collections.Generic;
using System.Linq;
using TelleRa.DotNet.DeviceManager;
using TelleRa.AppRuntime;

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// This is the host of devices on Windows.
    /// </summary>
    public class WindowsDeviceHost : IDeviceEngineHost
    {
        #region PRIVATE MEMBERS

        /// <summary>
        /// This is used to differentiate between whether we are running in ASP.NET or Windows Forms.
        /// </summary>
        private SessionType sessionType;
        /// <summary>
        /// This is a reference to the parent form.
        /// </summary>
        private System.Windows.Forms.Form parentForm;
        /// <summary>
        /// The following dictionary keys the unique identifier of the plugins.
        /// </summary>
        private Dictionary<string, Type> devicePlugins;
        /// <summary>
        /// This collects the names of device drivers that failed to load for any reason.
        /// </summary>
        private List<string> deviceLoadErrors = new List<string>();
        /// <summary>
        /// This is the current user's license file
        /// </summary>
        private Licensing.LicenseInfo licenseInfo;

        #endregion

        /// <summary>
        /// This is the constructor
        /// </summary>
        /// <param name="LicenseInfo">This is the license of the current user.</param>
        /// <param name="SessionType">This is the session type that the app this device host supports.</param>
        /// <param name="ParentForm">This is the parent form for views for the device.</param>
        public WindowsDeviceHost(Licensing.LicenseInfo LicenseInfo, SessionType SessionType, System.Windows.Forms.Form ParentForm)
        {
            sessionType = SessionType;
            parentForm = ParentForm;
            licenseInfo = LicenseInfo;
        }

        /// <summary>
        /// This gets a reference to the list of names of device drivers that failed to load fior any reason.
        /// </summary>
        public List<string> DeviceLoadErrors
        {
            get
            {
                return deviceLoadErrors;
            }
        }

        #region IMPLEMENTATION

        /// <summary>
        /// Scans the Plugins folder, registers every licensed MFIDevice type by its UniqueID and
        /// returns the IDs in load order. LoadErrors may be null here, but the licensing-skip and
        /// duplicate branches add to it without a check.
        /// </summary>
        private List<string> GetDevicePlugins(List<string> LoadErrors)
        {
            List<string> ret = new List<string>();
            Dictionary<string, Type> newplugins = new Dictionary<string, Type>();

            string fol = Utility.DocumentsPath + "Plugins";
            string[] files = null;

            try
            {
                //See if there is an plugins folder under the main documents path.
                if (!System.IO.Directory.Exists(fol))
                {
                    //No Directory for plugins so create it.
                    System.IO.Directory.CreateDirectory(fol);
                }

                //Get list of files that might be .NET plugins.
                files = System.IO.Directory.GetFiles(fol, "MF*Driver.dll");
                // Bundle files are appended after driver files; the later sort mixes them, so a
                // bundle can replace a driver with the same ID or the other way round, depending
                // on path order.
                string[] mfbundlefiles = System.IO.Directory.GetFiles(fol, "MF*Bundle.dll");
                if (mfbundlefiles.Length > 0)
                {
                    List<string> tmp = new List<string>();
                    tmp.AddRange(files);
                    tmp.AddRange(mfbundlefiles);
                    files = tmp.ToArray();
                }
            }
            catch (Exception ex)
            {
                if (LoadErrors != null)
                {
                    LoadErrors.Add("Unable to load plugins.  Unexpected error searching for device drivers: " + ex.Message);
                }
            }


            if (files != null && files.Length > 0)
            {
                //Examine each file. Sort first to make sure paths are in a predictable sequence
                //so that as we detect replacement devices (duplicate unique IDs) the process
                //is predictable in where the dictionaries wind up.
                Array.Sort(files);

                foreach (string fl in files)
                {
                    //Get a list of all plugins

                    try
                    {
                        //Set up to load this plugin
                        System.Reflection.Assembly a = System.Reflection.Assembly.LoadFrom(fl);

                        //Examine each device plugin looking for the correct interfaces
                        Type[] apptypes = a.GetTypes();
                        foreach (Type at in apptypes)
                        {
                            //Get a list of all interfaces in this type.
                            Type[] allinterfaces = at.GetInterfaces();

                            foreach (Type iface in allinterfaces)
                            {
                                // Matching by full name instead of type identity also accepts a
                                // copy of the interface loaded from a plugin's own assembly, where
                                // an IsAssignableFrom test would fail.
                                if (iface.FullName == typeof(MFIDevice).FullName)
                                {
                                    //This is a device that supports the interface I support.
                                    try
                                    {
                                        string pluginuniqueid = null;
                                        //Instantiate each plugin (they all support the small startup interface), and grab the identifier
                                        //NOTE - We need to call Dispose for anything that supports IDisposable to make sure resources are cleaned up after we grab the unique plugin IDs de-facto.
                                        bool islicensed = false;
                                        MFIDevice plugininstance = null;
                                        // Only a public parameterless constructor is used for this
                                        // probe, even when the type also has the form/manager
                                        // constructors used later.
                                        System.Reflection.ConstructorInfo cf = at.GetConstructor(new Type[0]);
                                        if (cf == null)
                                        {
                                            if (LoadErrors != null)
                                            {
                                                LoadErrors.Add("Device Driver in \"" + fl + "\" could not be loaded because it does not contain an empty public default constructor.  This is needed to temporarily instantiate the driver and garner the unique id of this device prior to full instantiation.");
                                            }
                                        }
                                        else
                                        {
                                            plugininstance = (MFIDevice)cf.Invoke(null);

                                            //NOTE - It's necessary to check if the plugin is licensed and reject it if not.  Otherwise users could use unlicensed plugins in encrypted
                                            //       workflows and just issue license information with them so that the distribution maintains its integrity.
                                            islicensed = IsPluginLicensed(licenseInfo, plugininstance, LoadErrors);

                                            //Grab the unque ID of this plugin - NOTE - If there is a problem, we have to skip this plugin.  Expectations are that all plugins are proper since the SDK isn't a secret.
                                            if (islicensed) pluginuniqueid = plugininstance.UniqueID;
                                            // The probe instance only supplies the ID; it is
                                            // disposed here and a fresh one is built on
                                            // CreateDevice.
                                            if (plugininstance is IDisposable) ((IDisposable)plugininstance).Dispose();
                                            plugininstance = null;
                                            if (pluginuniqueid == null)
                                            {
                                                if (islicensed)
                                                {
                                                    LoadErrors.Add("Device Driver in \"" + fl + "\" could not be instantiated because it is not returning a valid unique id.");
                                                }
                                                // Break leaves only the interface loop, so the scan
                                                // moves on to the next type in the same assembly.
                                                break;
                                            }

                                            //Found a unique id so save it in the list of supported plugins.
                                            if (newplugins.ContainsKey(pluginuniqueid))
                                            {
                                                string msg1 = pluginuniqueid.ToString();
                                                // Reading Name on another plugin's type could throw,
                                                // so each part of the message falls back to a
                                                // placeholder instead of aborting the load.
                                                try { msg1 += " (" + newplugins[pluginuniqueid].Name + ")"; }
                                                catch { msg1 += " (Name Unavailable: Error while retrieving display name)"; }
                                                string msg2;
                                                try { msg2 = at.Name; }
                                                catch { msg2 = "(Name Unavailable: Error while retrieving display name)"; }
                                                LoadErrors.Add("Device driver " + msg1 + " being replaced with " + msg2 + " from file \"" + fl + "\" because it identified itself the same unique id.");
                                                newplugins.Remove(pluginuniqueid);
                                                ret.Remove(pluginuniqueid);
                                            }
                                            newplugins.Add(pluginuniqueid, at);
                                            ret.Add(pluginuniqueid);
                                        }
                                        // One registration per type is enough, so the remaining
                                        // interfaces are not examined.
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        if (LoadErrors != null)
                                        {
                                            LoadErrors.Add("Unable to load device driver \"" + fl + "\".  Error when attempting to instaniate instance of type \"" + at.FullName + "\": " + ex.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (LoadErrors != null)
                        {
                            LoadErrors.Add("Error when attempting to load reflection information from assembly \"" + fl + "\": " + ex.Message);
                        }
                    }
                }
            }
            // The scan result replaces the whole plugin map, so plugins from an earlier scan that
            // no longer load become unknown to CreateDevice.
            devicePlugins = newplugins;
            return ret;
        }

        /// <summary>
        /// This creates the device plugin instance based on its unique ID.
        /// </summary>
        /// <param name="DeviceID">This is the unique identifier for the device instance to create.</param>
        /// <param name="ParentForm">This is the parent form of the device.</param>
        /// <param name="DeviceManager">This is the device manager for this device.</param>
        /// <returns>It returns an MFIDevice interface instance.</returns>
        private MFIDevice InstantiateDevicePlugin(string DeviceID, System.Windows.Forms.Form ParentForm, MFDeviceManager DeviceManager)
        {
            // Plugins must have been scanned by GetDeviceList first; callers reach this only
            // through CreateDevice, which checks devicePlugins for null.
            if (!devicePlugins.ContainsKey(DeviceID))
            {
                throw new Exception("No device plugin with this ID is available to create.");
            }
            Type t = devicePlugins[DeviceID];
            try
            {
                //First see if the object has the windows form and device manager based constructor.
                System.Reflection.ConstructorInfo cf = t.GetConstructor(new Type[] { typeof(System.Windows.Forms.Form), typeof(MFDeviceManager) });
                if (cf != null) return (MFIDevice)cf.Invoke(new object[] { ParentForm, DeviceManager });
                //Next see if the object has the device manager and windows form based constructor.
                cf = t.GetConstructor(new Type[] { typeof(MFDeviceManager), typeof(System.Windows.Forms.Form) });
                if (cf != null) return (MFIDevice)cf.Invoke(new object[] { DeviceManager, ParentForm });
                //Next see if the object has the default constructor.
                cf = t.GetConstructor(new Type[] {});
                if (cf != null) return (MFIDevice)cf.Invoke(null);
                throw new Exception("No default contructor found.");
            }
            catch (Exception ex)
            {
                // Every failure, including the missing-constructor one, is rethrown as a plain
                // Exception carrying only the inner message.
                throw new Exception("Unexpected error while instantiating device with id " + DeviceID + ": " + ex.Message);
            }
        }

        /// <summary>
        /// This determines whether a plugin may be used under the given license.
        /// </summary>
        /// <param name="LicenseInfo">This is the license to check against.  If null, every plugin is allowed.</param>
        /// <param name="PluginInstance">This is the plugin instance to check.</param>
        /// <param name="LoadErrors">This receives an error message when the plugin is not licensed.</param>
        /// <returns>True if the plugin may be used, else false.</returns>
        public static bool IsPluginLicensed(Licensing.LicenseInfo LicenseInfo, object PluginInstance, List<string> LoadErrors)
        {
            // A null license allows every plugin, so hosts without a license skip all checks.
            if (object.ReferenceEquals(LicenseInfo, null))
            {
                return true;
            }
            // Plugins that don't implement the licensed interface are always allowed.
            if (PluginInstance is Workflow.MFLicensedPluginInterface)
            {
                string sku = ((Workflow.MFLicensedPluginInterface)PluginInstance).LicensedProductSKU;
                if (LicenseInfo.IsFeatureAvailable(sku))
                {
                    return true;
                }
                // The assembly full name is the fallback display name when the plugin is neither a
                // function nor a device.
                string pluginname = PluginInstance.GetType().Module.Assembly.FullName;
                // Reading a display name from plugin code can throw; the error is swallowed so the
                // plugin is still reported unlicensed.
                try
                {
                    bool isfunction = false;
                    if (PluginInstance is Workflow.MFFunctionInterface)
                    {
                        isfunction = true;
                        pluginname = ((Workflow.MFFunctionInterface)PluginInstance).DisplayName;
                    }
                    else if (PluginInstance is MFIDevice)
                    {
                        pluginname = ((MFIDevice)PluginInstance).Name;
                    }
                    if (LoadErrors != null)
                    {
                        LoadErrors.Add("The " + (isfunction ? "workflow function" : "device driver") + " \"" + pluginname + "\" could not be loaded because it is a licensed plugin and you do not have the necessary license to use it.  Contact your sales representative to add permission to your license for this plugin.");
                    }
                }
                catch
                {
                }
                return false;
            }
            return true;
        }

        #endregion

        #region IDeviceEngineHost MEMBERS

        /// <summary>
        /// Returns the list of devices.
        /// </summary>
        /// <returns>The list of device is returned.</returns>
        public List<string> GetDeviceList()
        {
            List<string> ret = new List<string>();
            // A new list is created on each call, so a reference obtained earlier from
            // DeviceLoadErrors keeps the old errors and not these.
            deviceLoadErrors = new List<string>();
            //First get a list of the plugins available under the user's documents folder.
            List<string> userplugins = GetDevicePlugins(deviceLoadErrors);
            // Plugin IDs come before built-in ones; a plugin reporting a built-in ID is listed
            // twice but CreateDevice always builds the built-in device for it.
            ret.AddRange(userplugins);

            //Add extra devices if under Windows Forms
            if (sessionType == SessionType.ThickClient)
            {
                // These input devices need a desktop form, so they are listed only for Windows
                // Forms sessions.
                ret.Add("MF_WINDEVICE_INPUT_FILEATTACH");
                ret.Add("MF_WINDEVICE_INPUT_SIGNATURECAPTURE");
                ret.Add("MF_WINDEVICE_INPUT_SKETCHPAD");
                ret.Add("MF_WINDEVICE_INPUT_CAMERACAPTURE");
            }
            //Add extra devices in both environments.
            ret.Add("MF_WINDEVICE_OUTPUT_FILEVIEWER");
            ret.Add("MF_WINDEVICE_OUTPUT_PRINTER");
            ret.Add("MF_WINDEVICE_OUTPUT_AUDIOPLAYER");
            if (sessionType == SessionType.WebClient || sessionType == SessionType.ThickClient)
            {
                // The PDF output device is listed for ASP.NET sessions and, as the desktop
                // client's own PDF writer is not part of this build, for Windows Forms ones.
                ret.Add("MF_WINDEVICE_OUTPUT_PDF");
            }
            return ret;
        }

        /// <summary>
        /// Creates a device instance based on its unique ID.
        /// </summary>
        /// <param name="UniqueDeviceID">The unique ID of the device to create.</param>
        /// <param name="DeviceManager">The device manager of this device instance.</param>
        /// <returns>If a device interface for this device can be created an instance is returned, else an exception is thrown.</returns>
        public MFIDevice CreateDevice(string UniqueDeviceID, MFDeviceManager DeviceManager)
        {
            string iddev = UniqueDeviceID;
            // Built-in IDs are checked before plugins, so a plugin cannot override them.
            if (iddev == "MF_WINDEVICE_INPUT_FILEATTACH")
            {
                return new WinDeviceInputFileAttach(parentForm);
            }
            if (iddev == "MF_WINDEVICE_OUTPUT_FILEVIEWER")
            {
                return new WinDeviceOutputFileViewer(parentForm);
            }
            if (iddev == "MF_WINDEVICE_INPUT_SIGNATURECAPTURE")
            {
                return new WinDeviceInputSignatureCapture(parentForm);
            }
            if (iddev == "MF_WINDEVICE_INPUT_SKETCHPAD")
            {
                return new WinDeviceInputSketchpad(parentForm);
            }
            if (iddev == "MF_WINDEVICE_INPUT_CAMERACAPTURE")
            {
                return new WinDeviceInputCameraCapture(parentForm, DeviceManager);
            }
            if (iddev == "MF_WINDEVICE_OUTPUT_PRINTER")
            {
                return new WinDeviceOutputPrinter(parentForm, DeviceManager);
            }
            if (iddev == "MF_WINDEVICE_OUTPUT_AUDIOPLAYER")
            {
                return new WinDeviceOutputAudioPlayer(parentForm);
            }
            if (iddev == "MF_WINDEVICE_OUTPUT_PDF")
            {
                // Unlike the other built-in devices, this one is given no parent form.
                return new WinDeviceOutputPdf(DeviceManager);
            }

            // devicePlugins stays null until GetDeviceList has run, so plugin IDs fail as unknown
            // before the first scan.
            if (devicePlugins != null && devicePlugins.ContainsKey(UniqueDeviceID))
            {
                return InstantiateDevicePlugin(UniqueDeviceID, parentForm, DeviceManager);
            }
            //Nothing found, must be an unsupported device.
            throw new Exception("Unknown device with id " + UniqueDeviceID + ".  Device is not created.");
        }

        /// <summary>
        /// This is called to be sure a device that had an interface created is now destroyed prior to this instance being released.
        /// </summary>
        /// <param name="DeviceInterface">This is the reference to the device to un-initialize.</param>
        public void DestroyDevice(MFIDevice DeviceInterface)
        {
            //Just dispose the device interface when it is destroyed from the host.
            if (DeviceInterface is IDisposable)
            {
                ((IDisposable)DeviceInterface).Dispose();
            }
        }

        #endregion
    }
}
