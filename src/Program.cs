/*
 * Holds the program's shared state as public static fields and starts the Windows Forms
 * application. Main installs exception handlers before any form exists, then creates and runs the
 * main window. The field values are fixed only at startup, and any code can reassign them.
 * UI-thread exceptions, exceptions on other threads and any exception escaping Main all reach
 * writeLog, which appends them to a text file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tracker_UC;
using System.IO;

namespace RenvaNor
{
    static class Program
    {
        /// <summary>
        /// These fields have no initializer, so they start at their type defaults: false, 0, null,
        /// or the enum value 0.
        /// </summary>
        public static bool use_default_device;
        public static Device_Type default_devicetype;
        public static int default_baudrate;
        public static Device_Type device_type;
        public static string logsave_path;
        public static string portname;
        public static int baudrate;
        public static string old_password;
        public static int CmdIdx;
        /// <summary>
        /// Stays null until Main creates the form, just before Application.Run.
        /// </summary>
        public static MainForm mainform;

        /// <summary>
        /// The mark lists are plain string lists, so a Contains check is exact and case-sensitive.
        /// "gtgeo" would not match "GTGEO".
        /// </summary>
        public static List<string> MultiCmds_Mark = new List<string>()
        {
            "GTFFC", 
            "GTGEO", 
            "GTPEO", 
            "GTTMP", 
            "GTIOB", 
            "GTCMD", 
            "GTUDF", 
            "GTFSC", 
            "GTBAS"
        };
        /// <summary>
        /// This list and NoSendAll_Mark differ only by GTDAT, so a GTDAT check finds it here but
        /// not in the send list.
        /// </summary>
        public static List<string> NoReadAll_Mark = new List<string>()
        {
            "Welcome",
            "Upgrade",
            "Transfer",
            "GTRTO",
            "GTDAT",
            "CCE"
        };
        public static List<string> NoSendAll_Mark = new List<string>()
        {
            "Welcome",
            "Upgrade",
            "Transfer",
            "GTRTO",
            "CCE"
        };
        public static List<string> BTNReadDisable_Mark = new List<string>()
        {
            "Welcome",
            "Upgrade",
            "Transfer",
            "GTRTO",
            "GTDAT",
            "CCE"
        };
        /// <summary>
        /// Unlike BTNReadDisable_Mark, this list leaves out GTRTO and GTDAT.
        /// </summary>
        public static List<string> BTNSendDisable_Mark = new List<string>()
        {
            "Welcome",
            "Upgrade",
            "Transfer",
            "CCE"
        };
        public static List<string> NoSaveLocal_Mark = new List<string>()
        {
            "Welcome",
            "Upgrade",
            "Transfer",
            "GTRTO",
            "CCE"
        };

        public static string password = "gl500m";
        public static string mt_name = "ObveNex.3.3";
        public static string device_name = "N/A";
        public static string firmware_version = "N/A";
        public static string hardware_version = "N/A";
        public static string protocol_version = "N/A";
        public static string device_imei = "N/A";

        /// <summary>
        /// Only two device types have an entry. Looking up any other type with the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<Device_Type, string> supported_device_versions = new Dictionary<Device_Type, string>()
        {
            { Device_Type.GL500M, "EE0100"}
            , { Device_Type.GL501M, "EE0110"}
        };
        
        /// <summary>
        /// Empty strings, zeros and false until something assigns them.
        /// </summary>
        public static string net_mode = string.Empty;
        public static string report_mode = string.Empty;
        public static int psm_network_holdtime = 0;
        public static int heartbeat_interval = 0;
        public static string mode_selection = string.Empty;
        public static bool include_gps = false;
        public static int psm_send_interval = 0;
        public static int continuous_send_interval = 0;
        public static bool temp_enable = false;
        public static bool sensor_enable = false;
        public static bool light_enable = false;

        /// <summary>
        /// These doubles are mutable statics rather than constants, so any code can change them at
        /// run time.
        /// </summary>
        public static double standby_mcu = 0.0033;
        public static double battery_cap = 1000;

        public static double gsm_modem_current_short = 31.65;
        public static double gsm_modem_time_short = 31.3125;
        public static double nb1_modem_current_short = 18.198;
        public static double nb1_modem_time_short = 64.435;
        public static double catm1_modem_current_short = 23.858;
        public static double catm1_modem_timie_short = 40.125;

        public static double gsm_modem_current_long = 22.422;
        public static double gsm_modem_time_long = 6.691;
        public static double gsm_modem_sleep = 1.40767;
        public static double nb1_modem_current_long = 21.19375;
        public static double nb1_modem_time_long = 26.044;
        public static double nb1_modem_sleep = 2.5224;
        public static double catm1_modem_current_long = 23.637;
        public static double catm1_modem_timie_long = 11.892;
        public static double catm1_modem_sleep = 8.075;

        public static double gsm_modem_current_short_udp = 27.537;
        public static double gsm_modem_time_short_udp = 27.397;
        public static double nb1_modem_current_short_udp = 24.381;
        public static double nb1_modem_time_short_udp = 46.24;
        public static double catm1_modem_current_short_udp = 22.572;
        public static double catm1_modem_timie_short_udp = 49.757;

        public static double gsm_modem_current_long_udp = 22.7762;
        public static double gsm_modem_time_long_udp = 6.385;
        public static double gsm_modem_sleep_long_udp = 1.5231;
        public static double nb1_modem_current_long_udp = 21.678;
        public static double nb1_modem_time_long_udp = 23.46;
        public static double nb1_modem_sleep_long_udp = 1.575;
        public static double catm1_modem_current_long_udp = 21.254;
        public static double catm1_modem_time_long_udp = 11.425;
        public static double catm1_modem_sleep_long_udp = 8.1705;

        public static double sensor_standby_current = 0.028;
        public static double temp_standby_current = 0.0003;
        public static double light_standby_current = 0.0001;
        public static double gps_standby_current = 13.6;
        
        /// <summary>
        /// The only mask that starts nonzero. The other masks start at 0.
        /// </summary>
        public static ulong command_mask_low = 1048576;
        public static ulong command_mask_high = 0;

        public static uint peo_mask = 0;
        public static uint geo_mask = 0;
        public static uint group_mask = 0;
        public static uint stocmd_mask = 0;

        /// <summary>
        /// The indices are not contiguous: 4, 6 and 8 to 10 are absent. For example, "GTTMA" maps
        /// to 5 and "GTGEO" to 7. A command not listed, such as "GTDAT", has no entry.
        /// </summary>
        public static Dictionary<string, int> command_index_dic = new Dictionary<string, int>()
        {
            { "GTBSI", 0}
            , { "GTSRI", 1}
            , { "GTQSS", 2}
            , { "GTCFG", 3}
            , { "GTTMA", 5}           
            , { "GTGEO", 7}
            , { "GTDOG", 11}
            , { "GTWLT", 12}
            , { "GTPDS", 13}
            , { "GTPIN", 54}
            , { "GTNMD", 89}
            , { "GTTEM", 91}
            , { "GTLSA", 109}
            , { "GTLTA", 115}
        };

       
        /// <summary>
        /// Windows Forms needs the single-threaded apartment on the UI thread for clipboard,
        /// drag-drop and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                //全局异常捕获
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                // Catches exceptions from non-UI threads. The handler runs, but the runtime still
                // ends the process afterwards.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Assigned before Run so the static field refers to the live window while the
                // message loop runs.
                mainform = new MainForm();
                Application.Run(mainform);
            }
            catch (Exception ex)
            {
                // Reached only if an exception escapes Main itself. The message and stack trace
                // are joined with no separator, both for display and for the log.
                new NewMessageBox(ex.Message.ToString() + ex.StackTrace.ToString(), "MessageBox", false);
                writeLog(ex.Message.ToString() + ex.StackTrace.ToString());
            }
        }

        //捕获未知异常
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so it is cast with as before its Message and
            // StackTrace are read.
            Exception ex = (e.ExceptionObject as Exception);
            new NewMessageBox(ex.Message, "MessageBox", false);
            writeLog(ex.Message.ToString() + ex.StackTrace.ToString());
        }

        //捕获界面异常
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            new NewMessageBox(e.Exception.Message, "MessageBox", false);
            writeLog(e.Exception.Message.ToString() + e.Exception.StackTrace.ToString());
        }

        //日志记录
        static void writeLog(string str)
        {
            // A relative path, so the folder resolves against the process's current working
            // directory, not necessarily the executable's folder.
            string path = @"ErrLog";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The true argument opens the file in append mode, so each exception adds a new block
            // and earlier entries stay. The file is created if it is missing.
            using (StreamWriter sw = new StreamWriter(path + @"\ErrLog.txt", true))
            {
                // The timestamp uses the current culture's date format. Start and end marker lines
                // frame each entry so that multi-line stack traces stay grouped.
                sw.WriteLine(DateTime.Now.ToString() + "---------------------------Exception Start------------------------------");
                sw.WriteLine(str);
                sw.WriteLine("---------------------------Exception End-------------------------------");
                sw.Close();
            }
        }
    }
}
