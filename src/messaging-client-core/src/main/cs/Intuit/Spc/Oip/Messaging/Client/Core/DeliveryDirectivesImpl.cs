using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// Where and when a message is delivered. Priority Default takes the channel's default priority.
  /// </summary>
  public class DeliveryDirectivesImpl : IDeliveryDirectives
  {
    public DeliveryDirectivesImpl()
    {
    }

    public virtual string Channel { get; set; }
    public virtual SpcfCalendar StartDate { get; set; }
    public virtual SpcfCalendar ExpireDate { get; set; }
    public virtual PriorityEnum Priority { get; set; }
    public virtual int MessageStage { get; set; }
  }
}
