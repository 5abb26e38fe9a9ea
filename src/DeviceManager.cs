using System;
using System.Collections.Generic;


namespace SerialServerManager
{  
    /// <summary>
    /// This class handle with all the SDS current detected and 
    /// manage all the actions need it. It is store in the DeviceManager all the
    /// settings of each device, connection, type of connection. Versions, names and
    /// another settings.
    /// DeviceManger is a singleton class.
    /// </summary>
     public class DeviceManager
    {
        /// <summary>
        /// Lazily created shared instance; the check in GetDeviceManager is not locked, so first
        /// use from two threads could create two managers.
        /// </summary>
        private static DeviceManager _deviceManager;

        /// <summary>
        /// _devices and _devicesInfo are parallel lists: index i of one always matches index i of
        /// the other, so every add, replace and clear must touch both.
        /// </summary>
        private List<Device> _devices = new List<Device>();
        private List<DeviceInfo> _devicesInfo = new List<DeviceInfo>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DeviceManager()
        {
        }

        /// <summary>
        /// The method finds in the current devices list the given device ID
        /// (MAC Address) and returns the device information.
        /// </summary>
        /// <param name="id">Device MAC Address</param>
        /// <returns></returns>
        private Device GetDevice(string id)
        {
            int pos = this.IndexOf(id);

            // Unknown ids throw rather than return null, so IsDeviceBusy, GetDeviceInfo and the
            // connection point methods all throw for an id not in the list.
            if (pos == -1)
                throw new Exception("Device not found");

            return this._devices[pos];
        }

        /// <summary>
        /// Gets the DeviceManager instance if it not null.
        /// In the other way create a new instance of the class and return it.
        /// </summary>
        /// <returns>DeviceManaget</returns>
        public static DeviceManager GetDeviceManager()
        {
            if (_deviceManager == null)
            {
                _deviceManager = new DeviceManager();
            }

            return _deviceManager;
        }

        /// <summary>
        /// To clear the devices from de list. Only removes the devices.
        /// </summary>
        public void Clear()
        {
            this._devices.Clear();
            this._devicesInfo.Clear();
        }

        /// <summary>
        /// Gets the device state. If it is performing some action it is busy
        /// - true - else it is not busy - false -
        /// </summary>
        /// <param name="id">Device MAC Address</param>
        /// <returns>Busy - True or False -</returns>
        public bool IsDeviceBusy(string id)
        {
            Device device = this.GetDevice(id);
            return device.Busy;
        }

        /// <summary>
        /// Add a new device in the DeviceManager.
        /// </summary>
        /// <param name="device">New device</param>
        public void Add(Device device)
        {
            // Ids are unique: adding a device whose id already exists replaces it in place,
            // keeping its position, and the busy state of the old object is lost with it.
            if (!this.Contains(device.Id))
            {
                this._devices.Add(device);
                this._devicesInfo.Add(device.DeviceInfo);
            }
            else
            {
                int pos = this.IndexOf(device.Id);
                this._devices[pos] = device;
                this._devicesInfo[pos] = device.DeviceInfo;
            }
        }

        /// <summary>
        /// Gets the device information building a new information class.
        /// </summary>
        /// <param name="id">Device MAC Address</param>
        /// <returns>DeviceInfo</returns>
        public DeviceInfo GetDeviceInfo(string id)
        {
            return this.GetDevice(id).DeviceInfo;
        }

        /// <summary>
        /// Gets the device names from all current detected.
        /// </summary>
        /// <returns>Name List</returns>
        public List<string> GetDevicesNames()
        {
            List<string> namesList = new List<string>();

            // Reads through the shared instance, not this one, so a separately constructed manager
            // still reports the shared devices' names.
            DeviceManager deviceManager = GetDeviceManager();

            List<string> idsList = deviceManager.DevicesIdCollection;

            foreach (string id in idsList)
                namesList.Add(deviceManager.GetDeviceInfo(id).DeviceName);

            return namesList;
        }

        /// <summary>
        /// Gets a connectionPoint generic for the device.
        /// It should be GSM, LAN(TCP) or USB for the current device.
        /// </summary>
        /// <param name="id">Device MAC Address</param>
        /// <returns>Protocol connection</returns>
        public IFramedCommunicationManager GetDeviceConnectionPoint(string id)
        {            
            Device device = GetDevice(id);

            // Acquire step: a busy device throws, and a free one is marked busy before it is
            // returned; every successful call must be paired with ReleaseDeviceConnectionPoint or
            // the device stays busy.
            if (device.Busy)
                throw new Exception("Device busy");

            device.Busy = true;
            return device.ConnectionPoint;
        }

        /// <summary>
        /// Checks if the device is in the list.
        /// if the device name is in the list it returns the 
        /// element index otherwise it returns -1.
        /// </summary>
        /// <param name="id">Device MAC Address</param>
        /// <returns>Element index or -1 if it is not in the list.</returns>
        public int IndexOf(string id)
        {
            for (int i = 0; i < this._devices.Count; i++)
            {
                // Ids are compared with ordinal string equality, so ids differing only in letter
                // case count as different devices.
                if (_devices[i].Id == id)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Check if the device id is in the list and 
        /// return true if is the case, or false if it is not.
        /// </summary>
        /// <param name="id">Device MAC Address</param>
        /// <returns>Device existence, true or false</returns>
        public bool Contains(string id)
        {
            return this.IndexOf(id) >= 0;
        }

        /// <summary>
        /// Releases the device, that means the device finish the task.
        /// It can be used it for new connection or a close connection.
        /// </summary>
        /// <param name="id">Device MAC Address</param>
        public void ReleaseDeviceConnectionPoint(string id)
        {
            // Releasing clears the flag even if the device was not busy, so a repeated release is
            // harmless.
            this.GetDevice(id).Busy = false;
        }

        /// <summary>
        /// Gets a device collection with all device info.
        /// </summary>
        /// <returns>Device Info collection</returns>
        public List<DeviceInfo> GetDevicesInfo()
        {
            // Returns the internal list itself, so changes by the caller alter the manager and
            // break the pairing with _devices.
            return this._devicesInfo;
        }

        /// <summary>
        /// Build a new list and set all the devices identifications (MAC Addresses)
        /// and return the new list with it.
        /// </summary>
        public List<string> DevicesIdCollection
        {
            get 
            {
                List<string> ids = new List<string>();

                foreach (Device device in this._devices)
                    ids.Add(device.Id);

                return ids;
            }
        }

        /// <summary>
        /// Gets the number of devices in the DevicesManager
        /// - List -
        /// </summary>
        public int Count
        {
            get
            {
                return this._devices.Count;
            }
        }
    }
}
