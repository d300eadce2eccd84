// The application's settings, one property per entry of Settings.settings, with the same scope
// and default value.

namespace HivModellingTool.Properties
{
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<p>The run of model [MODEL_NAME] has finished.</p>")]
        public System.String BodyTemplate
        {
            get
            {
                return ((System.String)(this["BodyTemplate"]));
            }
            set
            {
                this["BodyTemplate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"800")]
        public System.Int32 ChartWidth
        {
            get
            {
                return ((System.Int32)(this["ChartWidth"]));
            }
            set
            {
                this["ChartWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"500")]
        public System.Int32 ChartHeight
        {
            get
            {
                return ((System.Int32)(this["ChartHeight"]));
            }
            set
            {
                this["ChartHeight"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public System.String DecimalSeparator
        {
            get
            {
                return ((System.String)(this["DecimalSeparator"]));
            }
            set
            {
                this["DecimalSeparator"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public System.String ListSeparator
        {
            get
            {
                return ((System.String)(this["ListSeparator"]));
            }
            set
            {
                this["ListSeparator"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public System.Boolean EnableSSL
        {
            get
            {
                return ((System.Boolean)(this["EnableSSL"]));
            }
            set
            {
                this["EnableSSL"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public System.Boolean ExcelFeatureEnabled
        {
            get
            {
                return ((System.Boolean)(this["ExcelFeatureEnabled"]));
            }
            set
            {
                this["ExcelFeatureEnabled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public System.Boolean ExportExcelTemplate
        {
            get
            {
                return ((System.Boolean)(this["ExportExcelTemplate"]));
            }
            set
            {
                this["ExportExcelTemplate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public System.Boolean ExportCharts
        {
            get
            {
                return ((System.Boolean)(this["ExportCharts"]));
            }
            set
            {
                this["ExportCharts"] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"ChartsTemplate.xlsx")]
        public System.String ExcelTemplateName
        {
            get
            {
                return ((System.String)(this["ExcelTemplateName"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public System.String FromEmail
        {
            get
            {
                return ((System.String)(this["FromEmail"]));
            }
            set
            {
                this["FromEmail"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public System.String ToEmail
        {
            get
            {
                return ((System.String)(this["ToEmail"]));
            }
            set
            {
                this["ToEmail"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public System.String SmtpServer
        {
            get
            {
                return ((System.String)(this["SmtpServer"]));
            }
            set
            {
                this["SmtpServer"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public System.String UserName
        {
            get
            {
                return ((System.String)(this["UserName"]));
            }
            set
            {
                this["UserName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"")]
        public System.String Password
        {
            get
            {
                return ((System.String)(this["Password"]));
            }
            set
            {
                this["Password"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"587")]
        public System.UInt16 Port
        {
            get
            {
                return ((System.UInt16)(this["Port"]));
            }
            set
            {
                this["Port"] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"\Help\Manual")]
        public System.String HelpFilePath
        {
            get
            {
                return ((System.String)(this["HelpFilePath"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"1")]
        public System.Int32 HelpTocStartId
        {
            get
            {
                return ((System.Int32)(this["HelpTocStartId"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"1980")]
        public System.Int32 MinYear
        {
            get
            {
                return ((System.Int32)(this["MinYear"]));
            }
            set
            {
                this["MinYear"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"2020")]
        public System.Int32 MaxYear
        {
            get
            {
                return ((System.Int32)(this["MaxYear"]));
            }
            set
            {
                this["MaxYear"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"250000")]
        public System.Int32 NIterMax
        {
            get
            {
                return ((System.Int32)(this["NIterMax"]));
            }
            set
            {
                this["NIterMax"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"False")]
        public System.Boolean StartRandom
        {
            get
            {
                return ((System.Boolean)(this["StartRandom"]));
            }
            set
            {
                this["StartRandom"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"True")]
        public System.Boolean ShowRunLog
        {
            get
            {
                return ((System.Boolean)(this["ShowRunLog"]));
            }
            set
            {
                this["ShowRunLog"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"MEAN")]
        public System.String TimeDiagPlotType
        {
            get
            {
                return ((System.String)(this["TimeDiagPlotType"]));
            }
            set
            {
                this["TimeDiagPlotType"] = value;
            }
        }
    }
}
