/*
 * Handler signature that receives each decoded packet and the object that raised it.
 */
namespace ASSIST_Plus.ReportInterface.Pipeline
{
    public delegate void MessageReceivedDelegate(object sender, DataPacket data);
}
