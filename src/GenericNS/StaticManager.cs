namespace GenericNS {
    using Generic;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Configuration;

    /// <summary>
    /// static class structure to manage the boolean on whether we're in debugmode and testmode
    /// </summary>
    public class StaticManager
    {
        /// <summary>
        /// Each flag is read once, when the class is first used, and is true only for an exact "Y";
        /// a missing key, "y" or "Yes" gives false. Changing the configuration later has no effect
        /// in a running process.
        /// </summary>
        public static bool mbLIVEMODE = (ConfigurationSettings.AppSettings["InLiveMode"] == "Y");
        public static bool mbDEBUGMODE = (ConfigurationSettings.AppSettings["InDebugMode"] == "Y");
        public static bool mbQ_and_A_Mode = (ConfigurationSettings.AppSettings["InQ_and_A_Mode"] == "Y");
        public static bool mbInAudioMode = (ConfigurationSettings.AppSettings["InAudioMode"] == "Y");
    }
}
