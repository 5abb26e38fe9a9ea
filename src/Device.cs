/*
 * Pairs a framed communication endpoint with its device description and a busy flag; the
 * constructor stamps the endpoint's Id onto the description so both report the same identifier.
 */
namespace SerialServerManager
{
    public class Device
    {
        private IFramedCommunicationManager _connectionPoint;
        private DeviceInfo _deviceInfo;
        private bool _busy;

        public Device(IFramedCommunicationManager connectionPoint, DeviceInfo deviceInfo)
        {
            _connectionPoint = connectionPoint;
            _deviceInfo = deviceInfo;
            // Done here so DeviceInfo.Id agrees with Id, which reads the endpoint's value on every
            // call.
            _deviceInfo.Id = _connectionPoint.Id;
        }

        public IFramedCommunicationManager ConnectionPoint
        {
            get { return _connectionPoint; }
        }

        public DeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
        }

        public string Id
        {
            get { return _connectionPoint.Id; }
        }

        public bool Busy
        {
            get { return _busy; }
            set { _busy = value; }
        }

    }
}
