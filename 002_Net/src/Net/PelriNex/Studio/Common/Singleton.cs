/*
 * Creates one shared instance on the first GetInstance call and returns that same instance on
 * every later call; its Command starts empty.
 */
namespace Net.PelriNex.Studio.Common
{
    class Singleton
    {
        private static Singleton sinstance;

        public string Command { get; set; }
        
        private Singleton()
        {
            Command = "";
        }
        public static Singleton GetInstance()
        {
            if (sinstance == null)
            {
                sinstance = new Singleton();
            }
            return sinstance;

        }

    }
}
