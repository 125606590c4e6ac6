/*
 * Exported receiver registered for phone-state broadcasts and one custom action. A phone-state
 * broadcast terminates the whole app process, and any other action is ignored.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using Android.Util;

namespace soundapp
{
    [BroadcastReceiver(Label = "SMS Receiver", Exported = true)]
    [IntentFilter(new[] { "android.intent.action.PHONE_STATE", "com.zawamel.text" })]
    public class ReceiverClass : BroadcastReceiver
    {
        const string Tag = "SMSBroadcastReceiver";
        const string IntentAction = "android.intent.action.PHONE_STATE";
        Context cont1;
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == IntentAction)
            {
                System.Environment.Exit(0);
            }
        }
    }
}
