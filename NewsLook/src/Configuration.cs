/*
 * An options dialog for the NewsLook reader, built as a partial Windows Forms class whose controls
 * are declared as fields here and cover servers, groups, kill rules, code pages, time zones,
 * collection timings, logging and profiles. The constructor builds the controls first, then fills
 * the tree view, sets the window title from the running version and records the licence state as
 * it stood when the dialog opened. A one-shot timer handler later drops the window out of the
 * topmost layer and gives it focus. Disposal releases the component container before handing off
 * to the base form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;
using System.Security.Cryptography;
using System.Threading;

using evveno.NewsLook.Worker;

namespace NewsLook
{
    internal partial class Configuration : System.Windows.Forms.Form
    {
        /// <summary>
        /// Each control field from here down is created and laid out when the constructor calls
        /// InitializeComponent, so none of them may be touched before that call returns.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tpCollection;
        private System.Windows.Forms.TabPage tpServers;
        private System.Windows.Forms.Button cmdTestConnection;
        private System.Windows.Forms.Button cmdSaveServer;
        private System.Windows.Forms.Button cmdDeleteServer;
        private System.Windows.Forms.Button cmdAddServer;
        private System.Windows.Forms.TextBox txtNewsServer;
        private System.Windows.Forms.TextBox txtOrganisation;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtFullName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtEMail;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown udPort;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkLogonRequired;
        private System.Windows.Forms.ComboBox cboServers;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage tpGroups;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ComboBox cboServerList;
        private System.Windows.Forms.Button cmdGetFullList;
        private System.Windows.Forms.RadioButton rdoShowAll;
        private System.Windows.Forms.RadioButton rdoShowSubscribed;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown udMaxMessages;
        private System.Windows.Forms.RadioButton rdoApplyFilter;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Button cmdCheck;
        private System.Windows.Forms.TextBox txtSig;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtPoster;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox cboKillServer;
        private System.Windows.Forms.ComboBox cboKillGroup;
        private System.Windows.Forms.Button cmdAddKillfile;
        private System.Windows.Forms.Button cmdRemoveKillfile;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.TabPage tpKill;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ComboBox cboKillActions;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox txtLicence;
        private System.Windows.Forms.TabPage tpAdvanced;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox txtAdvForm;
        private System.Windows.Forms.Button cmdAdvSave;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.ComboBox cboCrosspost;
        private System.Windows.Forms.Label lblLicenceDetail;
        private System.Windows.Forms.ColumnHeader nameColumn;
        private System.Windows.Forms.ListView lstGroups;
        private System.Windows.Forms.ListView lstKillFile;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.TextBox txtServerUrl;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox txtFolderName;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Button cmdFolderBrowse;
        private System.Windows.Forms.TabPage tbProfile;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox txtCurrentProfile;
        private System.Windows.Forms.TextBox txtProfileToDisable;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Button cmdDisableProfile;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ListView lvDisabledProfiles;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.Button cmdRemoveDisable;
        private System.Windows.Forms.ListBox lvAvailableLoggerTypes;
        private System.Windows.Forms.ListBox lvLoggerTypesused;
        private System.Windows.Forms.Button cmdAddLoggerType;
        private System.Windows.Forms.Button cmdRemoveLoggerType;
        private System.Windows.Forms.Button cmdPublishForProfile;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Panel panelClose;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panelMainBody;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TreeView tvMenu;
        private System.Windows.Forms.Splitter splitter;
        private System.Windows.Forms.TabPage tpCodePages;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button cmdCpSave;
        private System.Windows.Forms.Button cmdCpDelete;
        private System.Windows.Forms.NumericUpDown udCodePage;
        private System.Windows.Forms.TextBox txtCpDescription;
        private System.Windows.Forms.TextBox txtCpCharSet;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ListView lvCp;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader CharSet;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader firstColumn;
        private System.Windows.Forms.ColumnHeader lastColumn;
        private System.Windows.Forms.ColumnHeader flagColumn;
        private System.Windows.Forms.TabPage tpCollectionGroup;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.CheckBox chkTimed;
        private System.Windows.Forms.NumericUpDown udGroupInterval;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Button cmdAddTiming;
        private System.Windows.Forms.TextBox txtGroupDefinition;
        private System.Windows.Forms.TreeView tvTimings;
        private System.Windows.Forms.ComboBox cboCollectionGroup;
        private System.Windows.Forms.Button cmdAddTimingToGroup;
        private System.Windows.Forms.NumericUpDown udMaxEver;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rdoTopPost;
        private System.Windows.Forms.RadioButton rdoBottomPost;
        private System.Windows.Forms.ListBox lbToShow;
        private System.Windows.Forms.TextBox txtReplyIntro;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button cmdDeleteLog;
        private System.Windows.Forms.Label lblLogFileSize;
        private System.Windows.Forms.Button cmdBackup;
        private System.Windows.Forms.CheckBox chkClearCache;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rdoPerServer;
        private System.Windows.Forms.RadioButton rdoPerGroup;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboServerType;
        private System.Windows.Forms.NumericUpDown udDelay;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox chkReceivedDate;
        private System.Windows.Forms.Button cmdDeleteSet;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox chkPreview;
        private System.Windows.Forms.CheckBox chkConfirmPosting;
        private System.Windows.Forms.CheckBox chkImmediate;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Button cmdSubbed;
        private System.Windows.Forms.Button cmdFilter;
        private System.Windows.Forms.Button cmdAll11;
        private System.Windows.Forms.Button cmdAll10;
        private System.Windows.Forms.Button cmdAll9;
        private System.Windows.Forms.Button cmdAll8;
        private System.Windows.Forms.Button cmdAll7;
        private System.Windows.Forms.Button cmdAll6;
        private System.Windows.Forms.Button cmdAll5;
        private System.Windows.Forms.Button cmdAll4;
        private System.Windows.Forms.Button cmdAll3;
        private System.Windows.Forms.Button cmdAll2;
        private System.Windows.Forms.Button cmdAll1;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.TabPage tpTimeZones;
        private System.Windows.Forms.TextBox txtTZName;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Button cmdTZDelete;
        private System.Windows.Forms.Button cmdTZSave;
        private System.Windows.Forms.NumericUpDown udTZHours;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.NumericUpDown udTZMins;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.ListView lvTZ;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.CheckBox chkSsl;
        private System.Windows.Forms.ColumnHeader htmlColumn;
        private System.Windows.Forms.TextBox txtRuntime;
        /// <summary>
        /// Holds components that need disposing along with the form, such as the timer and image
        /// list; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Starts false; it is a guard flag, and any handler that checks it must see it reset to
        /// false afterwards, or later menu updates stay blocked.
        /// </summary>
        private bool dontSetMenu=false;
        /// <summary>
        /// Licence text read from the system object in the constructor, so it keeps the value from
        /// when the dialog opened even if the licence changes while the dialog is open.
        /// </summary>
        private string oldLicence;
        /// <summary>
        /// True when the system did not hold a full licence at construction time, being the
        /// negation of FullLicence taken at that moment.
        /// </summary>
        private bool oldWasTemp;
        private string folderIdForServer;
        private string storeIdForServer;
        /// <summary>
        /// Table of newsgroup rows held at form level so it outlives any single event handler that
        /// works on it.
        /// </summary>
        private System.Data.DataTable groupDataTable;
        /// <summary>
        /// Array of prefix strings kept beside the group table; it is null until some code assigns
        /// it, so readers must allow for that.
        /// </summary>
        private string[] groupStartsWith;
        private ContextMenu htmlMenu;
        /// <summary>
        /// Starts false; like dontSetMenu, it is a guard flag that must be cleared again after use,
        /// or later saves stay suppressed.
        /// </summary>
        private bool dontSave=false;
        /// <summary>
        /// The verbatim string cannot hold a lone double quote, so the quote is added as a char;
        /// the full set is backslash, slash, colon, asterisk, question mark, both angle brackets,
        /// pipe and double quote, which are the characters Windows forbids in file names.
        /// </summary>
        private string invalidChars = @"\/:*?<>|" + '"';
        /// <summary>
        /// Last filter text seen, kept so a later call can compare against it; it starts as an
        /// empty string, not null.
        /// </summary>
        private string lastFilter = @"";

        /// <summary>
        /// Order matters here: the controls must exist before the tree view is filled and before
        /// the title is set, and the licence snapshot is taken only after the form is built.
        /// </summary>
        public Configuration()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            
            // Runs after InitializeComponent because it writes into the tree view control, which
            // does not exist before that call.
            FillTreeView(null);
            // A fresh checker is created only to read CurrentVersion for the caption; it is not
            // kept in a field.
            VersionChecker checker=new VersionChecker();
			// The caption is built by plain concatenation, so the version appears between the "v"
			// and the word Options exactly as CurrentVersion returns it.
			this.Text="NewsLook v"+checker.CurrentVersion+" Options";
            // Negates FullLicence, so the field is true when only a limited licence was in force
            // when the dialog opened and false when a full licence was.
            oldWasTemp = !Bootstrap.NewsLookSystem().FullLicence;
            // NewsLookSystem() is called a second time here rather than cached, so both snapshot
            // fields come from separate calls made one after the other.
            oldLicence = Bootstrap.NewsLookSystem().Licence;
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed resources are released only when disposing is true; on the finalizer path,
            // disposing is false and other managed objects must not be touched.
            if( disposing )
            {
                // The container can be null when the form holds no components needing disposal, so
                // it is checked first to avoid a null dereference.
                if(components != null)
                {
                    components.Dispose();
                }
            }
            // Called whether or not disposing is true, so the base form always releases its own
            // window handle and resources.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Tick handler for timer1; it does its work once and then switches the timer off, acting
        /// as a delayed single callback.
        /// </summary>
        private void timerTick(object sender, System.EventArgs e)
        {
            // The timer is disabled first so that no further ticks fire; without this, the form
            // would keep losing and regaining focus at every interval.
            this.timer1.Enabled=false;
            // Clearing TopMost lets other windows come in front of the dialog again after its
            // first appearance.
            this.TopMost=false;
            // Focus is requested after TopMost is cleared, so the dialog keeps keyboard input even
            // though it no longer stays above other windows.
            this.Focus();
        }
    }
}
