/*
 * Creates implementation objects for the messaging interfaces by class name through reflection,
 * and hands out process-wide increasing numbers. Each Create method picks names by platform. On
 * the Java platform the assembly name stays empty and a lowercase package prefix is used.
 * Otherwise it builds an assembly full name relative to OipFactory and uses a dotted namespace
 * prefix. The implementation class name is then appended and the created object is cast to the
 * interface. The two increment properties share one lock and two static counters: the 8-digit
 * counter seeds itself from two 4-digit values, and the 4-digit counter seeds itself from the
 * clock.
 */
using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Foundations.Portability.Reflect;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Foundations.Primary.Logging;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory
{
    public class OipFactory
    {
        /// <summary>
        /// Used only to log the new 4-digit seed.
        /// </summary>
        private static readonly SpcfLogger logger = SpcfLogManager.GetLogger(typeof(OipFactory));

        /// <summary>
        /// Guards both counters. NextIncrementValue reads Next4DigIncrementValue while holding this
        /// lock, which works because a C# lock is reentrant for the same thread.
        /// </summary>
        private static Object mGlobalIncrementLock = new Object();
        /// <summary>
        /// Zero means not yet seeded. After seeding the stored value stays between 10000000 and
        /// 100000000, so zero never comes back.
        /// </summary>
        protected static int mGlobal8DigIncrementValue = 0;
        /// <summary>
        /// One means not yet seeded. After seeding the returned values run from 1000 to 9999 and
        /// wrap to 1000, so one never comes back.
        /// </summary>
        protected static int mGlobal4DigIncrementValue = 1; 

        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private OipFactory()
        {
        }

        /// <summary>
        /// This is the only factory method that loads from the Protocol assembly and namespace; the
        /// others use Core.
        /// </summary>
        public static IOipBroker CreateOipBroker()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.protocol.";
            // On the Java platform af stays empty and cf keeps the lowercase package. Otherwise
            // both switch to the assembly full name and the capitalized namespace.
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Protocol", 
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Protocol.";
            }
            cf = cf + "OipBrokerImpl";
            // An object that does not implement IOipBroker makes this cast throw
            // InvalidCastException.
            return (IOipBroker)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Same steps as CreateOipBroker, but in the Core assembly with class PayloadImpl.
        /// </summary>
        public static IPayload CreatePayload()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "PayloadImpl";
            return (IPayload)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Builds the message with the parameterless overload, then attaches the payload, passing
        /// null as the second SetPayload argument.
        /// </summary>
        public static ISendableMessage CreateSendableMessage(IPayload payload)
        {
            ISendableMessage msg = CreateSendableMessage();
            msg.SetPayload(payload, null);
            return msg;
        }
        /// <summary>
        /// Core assembly, class SendableMessageImpl.
        /// </summary>
        public static ISendableMessage CreateSendableMessage()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "SendableMessageImpl";
            return (ISendableMessage)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Core assembly, class DeliveryDirectivesImpl.
        /// </summary>
        public static IDeliveryDirectives CreateDeliveryDirectives()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "DeliveryDirectivesImpl";
            return (IDeliveryDirectives)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Core assembly, class MessageChannelImpl.
        /// </summary>
        public static IMessageChannel CreateMessageChannel()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "MessageChannelImpl";
            return (IMessageChannel)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Core assembly, class BroadcastChannelConfigImpl.
        /// </summary>
        public static IBroadcastChannelConfig CreateBroadcastChannelConfig()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "BroadcastChannelConfigImpl";
            return (IBroadcastChannelConfig)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Despite the WS in its name, this creates the class DeliveryDestinationImpl.
        /// </summary>
        public static IDeliveryDestination CreateWSDeliveryDestination()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if(!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "DeliveryDestinationImpl";
            return (IDeliveryDestination)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Core assembly, class RoutedChannelConfigImpl.
        /// </summary>
        public static IRoutedChannelConfig CreateRoutedChannelConfig()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "RoutedChannelConfigImpl";
            return (IRoutedChannelConfig)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Core assembly, class BundleImpl.
        /// </summary>
        public static IBundle CreateBundle()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "BundleImpl";
            return (IBundle)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Uses the Core assembly but the transfer sub-namespace, in both the Java and the .NET
        /// naming form.
        /// </summary>
        public static INewDownloadJob CreateDownloadJob()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.transfer.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.Transfer.";
            }
            cf = cf + "DownloadJobImpl";
            return (INewDownloadJob)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Core assembly, class ChannelMessagesRequestImpl.
        /// </summary>
        public static IChannelMessagesRequest CreateChannelMessagesRequest()
        {
            String af = "";
            String cf = "com.intuit.spc.oip.messaging.client.core.";
            if (!SpcfSystem.IsJavaPlatform())
            {
                af = SpcfClass.CreateAssemblyFullName("Intuit.Spc.Oip.Messaging.Client.Core",
                    typeof(OipFactory));
                cf = "Intuit.Spc.Oip.Messaging.Client.Core.";
            }
            cf = cf + "ChannelMessagesRequestImpl";
            return (IChannelMessagesRequest)SpcfClass.CreateInstanceFromName(af,cf);
        }
        /// <summary>
        /// Returns an 8-digit number that goes up by one per call and wraps from 99999999 back to
        /// 10000000.
        /// </summary>
        public static int NextIncrementValue
        {
            get
            {
                lock (mGlobalIncrementLock)
                {
                    // On the first call, two consecutive 4-digit values are joined as decimal
                    // text: 4321 and 4322 give 43214322. A wrap such as 9999 then 1000 gives
                    // 99991000. Both parts are at least 1000, so the result always has eight
                    // digits and fits in an int.
                    if (0 == mGlobal8DigIncrementValue)
                    {
                        int lIncrement4Dig = Next4DigIncrementValue;
                        int rIncrement4Dig = Next4DigIncrementValue;
                        mGlobal8DigIncrementValue = System.Convert.ToInt32("" + lIncrement4Dig + rIncrement4Dig);
                    }

                    // Returning 99999999 leaves 100000000 stored; the next call resets it here and
                    // returns 10000000.
                    if (mGlobal8DigIncrementValue > 99999999)
                        mGlobal8DigIncrementValue = 10000000;
                    // Post-increment: returns the current value and stores the next one for the
                    // following call.
                    return mGlobal8DigIncrementValue++;
                }
            }
        }

        /// <summary>
        /// Returns a 4-digit number from 1000 to 9999 that goes up by one per call and wraps to
        /// 1000. The first call seeds it from the clock.
        /// </summary>
        public static int Next4DigIncrementValue
        {
            get
            {
                lock (mGlobalIncrementLock)
                {
                    if (1 == mGlobal4DigIncrementValue)
                    {
                        // initialize the increment to clock time mod 10000
                        SpcfCalendar cal = SpcfFactory.Instance.CreateCalendar();
                        // Decimal text of the calendar's time in milliseconds.
                        String millis = "" + cal.TimeInMilliseconds;

                        // take the last four digits
                        String lastFour = "";
                        int millisLength = millis.Length;
                        // Copies the last four characters, so text ending in 0042 gives 0042.
                        for (int x = millisLength - 4; x < millisLength; ++x)
                            lastFour = lastFour + millis[x];

                        // The conversion drops leading zeros, so 0042 becomes 42, which the next
                        // step raises to 1042 to keep four digits. A seed such as 5678 is kept as
                        // it is.
                        int seed = System.Convert.ToInt32(lastFour);

                        // make sure it is not too small or has a leading 0
                        if (seed < 1000)
                            mGlobal4DigIncrementValue = seed + 1000;
                        else
                            mGlobal4DigIncrementValue = seed;

                        logger.Debug("starting with new 4dig seed " + mGlobal4DigIncrementValue);
                    }

                    // A stored 10000, left after 9999 was returned, is reset to 1000 here.
                    if (mGlobal4DigIncrementValue > 9999)
                        mGlobal4DigIncrementValue = 1000;
                    return mGlobal4DigIncrementValue++;
                }
            }
        }
    }
}
