// Stand-in for the App42 (ShepHertz) cloud SDK (not the real SDK): the callback interface and a push
// notification whose expiry is given when it is made.
namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.pushNotification
{
    public class PushNotification
    {
        private readonly string expiry;

        public PushNotification(string expiry)
        {
            this.expiry = expiry;
        }

        public string GetExpiry()
        {
            return expiry;
        }
    }
}
