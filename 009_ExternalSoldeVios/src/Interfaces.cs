/*
 * Defines the session-based duplex contract used over the named pipe: the client makes
 * request-reply calls, and the service can push one-way shutdown notices back through the callback
 * contract. XmlSerializerFormat makes the exchanged types serialize through XmlSerializer.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace ExternalSoldeVios
{
    [ServiceContract(CallbackContract = typeof(ITorritixUpdateWcfSessionCallbacks), SessionMode = SessionMode.Required)]
    [XmlSerializerFormat]
    public interface ITorritixUpdateWcfSession
    {
        [OperationContract(IsOneWay = false)]
        bool Initialize(int uiProcessId, string key);

        [OperationContract(IsOneWay = false)]
        AutoCheckStatus IsAutoCheckEnabled();

        [OperationContract(IsOneWay = false)]
        AutoCheckStatus EnableAutoCheck();

        [OperationContract(IsOneWay = false)]
        ApplicationStatus RequestApplicationStatus();

    }

    [ServiceContract]
    [XmlSerializerFormat]
    public interface ITorritixUpdateWcfSessionCallbacks
    {
        [OperationContract(IsOneWay = true)]
        void ServiceShuttingDown();
    }
}
