using System.Runtime.Serialization;

namespace IXVEVO.Print.License.Contract.Data
{
    /// <summary>
    /// ModelStatus class - status of a device model
    /// </summary>
    [DataContract]
    public class ModelStatus
    {
    }
}
