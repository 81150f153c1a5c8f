/*
 * Runs a wizard dialog that builds or edits a validate_input XML element for a page. ShowDialog
 * and ShowDialogEdit store the page document, node and page id, read the page's HTML file (the
 * path is taken from /page/tmp) to collect named form fields, and then show the wizard. The user
 * adds, edits and removes field validations through DefineInput dialogs; each one is kept in the
 * inputs table and mirrored as a "name (check)" entry in lstInputs. GetElement then assembles
 * those nodes, the error message and the optional true/false branches. The static methods describe
 * an existing element, render it as tree nodes (recursing into other plug-ins for nested actions),
 * list its outputs and build error-value references.
 */
namespace Minotor.easyGen.PlugIns.Actions
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml;

    public class Action : System.Windows.Forms.Form
    {
        /// <summary>
        /// Maps each lstInputs entry text, for example "email (required)", to its validate XmlNode.
        /// Keys must match the list items exactly, because edit and remove look nodes up by the
        /// selected item's text.
        /// </summary>
        private Hashtable inputs = new Hashtable();
        private XmlDocument pageDom;
        /// <summary>
        /// Set by ShowDialog or ShowDialogEdit and handed on to every DefineInput dialog together
        /// with pageDom and xNode.
        /// </summary>
        private int currentPageId;
        private System.Xml.XmlNode xNode;
        /// <summary>
        /// Set only by ShowDialogEdit. When it is not null, GetElement reuses its true/false
        /// branches and btnRemove_Click checks the page for references before removing a
        /// validation.
        /// </summary>
        private System.Xml.XmlNode xEditNode;
        /// <summary>
        /// Maps a field name to string[]{type attribute or "", lower-cased form method}, as filled
        /// by GetFormInputs. It is passed to DefineInput so the user picks from the page's fields.
        /// </summary>
        private Hashtable formFields = new Hashtable();
        private Syncfusion.Windows.Forms.Tools.WizardControl wizardControl1;
        private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
        private Syncfusion.Windows.Forms.Tools.WizardContainer wizardContainer1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage wizardControlPage1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtPageErrors;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage wizStart;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage wizInputs;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ListBox lstInputs;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage wizError;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage wizFinished;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox chkFalse;
        private System.Windows.Forms.CheckBox chkTrue;
        private System.Windows.Forms.Label label8;
		
        Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel2;
        Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel3;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The help path is set after InitializeComponent so that it replaces the fixed designer
        /// path with one relative to the application's startup folder.
        /// </summary>
        public Action()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Initialize the helpFileName property
            helpProvider1.HelpNamespace =
                System.Windows.Forms.Application.StartupPath
                                + "\\Help Files\\easyGen2Help.chm";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Action));
            this.wizardControl1 = new Syncfusion.Windows.Forms.Tools.WizardControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.wizardContainer1 = new Syncfusion.Windows.Forms.Tools.WizardContainer();
            this.wizStart = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.gradientPanel2 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.wizInputs = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lstInputs = new System.Windows.Forms.ListBox();
            this.wizError = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.txtPageErrors = new System.Windows.Forms.TextBox();
            this.wizFinished = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.gradientPanel3 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label8 = new System.Windows.Forms.Label();
            this.chkTrue = new System.Windows.Forms.CheckBox();
            this.chkFalse = new System.Windows.Forms.CheckBox();
            this.wizardControlPage1 = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1.GridBagLayout)).BeginInit();
            this.wizardControl1.SuspendLayout();
            this.gradientPanel1.SuspendLayout();
            this.wizardContainer1.SuspendLayout();
            this.wizStart.SuspendLayout();
            this.wizInputs.SuspendLayout();
            this.wizError.SuspendLayout();
            this.wizFinished.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl1
            // 
            this.wizardControl1.BackButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardControl1.BackButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wizardControl1.BackButton.Location = new System.Drawing.Point(130, 242);
            this.wizardControl1.BackButton.Name = "backButton";
            this.wizardControl1.BackButton.Text = "<< Back";
            this.wizardControl1.Banner = this.pictureBox1;
            this.wizardControl1.BannerPanel = this.gradientPanel1;
            this.wizardControl1.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardControl1.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.wizardControl1.CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wizardControl1.CancelButton.Location = new System.Drawing.Point(280, 242);
            this.wizardControl1.CancelButton.Name = "cancelButton";
            this.wizardControl1.CancelButton.Text = "Cancel";
            this.wizardControl1.Controls.Add(this.wizardContainer1);
            this.wizardControl1.Controls.Add(this.wizardControl1.HelpButton);
            this.wizardControl1.Controls.Add(this.wizardControl1.CancelButton);
            this.wizardControl1.Controls.Add(this.wizardControl1.NextButton);
            this.wizardControl1.Controls.Add(this.gradientPanel1);
            this.wizardControl1.Controls.Add(this.wizardControl1.FinishButton);
            this.wizardControl1.Controls.Add(this.wizardControl1.BackButton);
            this.wizardControl1.Description = this.label2;
            this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl1.FinishButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardControl1.FinishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.wizardControl1.FinishButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wizardControl1.FinishButton.Location = new System.Drawing.Point(280, 242);
            this.wizardControl1.FinishButton.Name = "finishButton";
            this.wizardControl1.FinishButton.Text = "Finish";
            this.wizardControl1.FinishButton.Visible = false;
            this.wizardControl1.GridBagLayout.ContainerControl = this.wizardControl1;
            this.wizardControl1.HelpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wizardControl1.HelpButton.Location = new System.Drawing.Point(360, 242);
            this.wizardControl1.HelpButton.Name = "helpButton";
            this.wizardControl1.HelpButton.Text = "Help";
            this.helpProvider1.SetHelpKeyword(this.wizardControl1, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.wizardControl1, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.wizardControl1.Location = new System.Drawing.Point(0, 0);
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.wizardControl1.NextButton.Enabled = false;
            this.wizardControl1.NextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.wizardControl1.NextButton.Location = new System.Drawing.Point(205, 242);
            this.wizardControl1.NextButton.Name = "nextButton";
            this.wizardControl1.NextButton.Text = "Next >>";
            this.wizardControl1.SelectedWizardPage = this.wizInputs;
            this.helpProvider1.SetShowHelp(this.wizardControl1, true);
            this.wizardControl1.Size = new System.Drawing.Size(440, 270);
            this.wizardControl1.TabIndex = 0;
            this.wizardControl1.Title = this.label1;
            this.wizardControl1.WizardPageContainer = this.wizardContainer1;
            this.wizardControl1.WizardPages = new Syncfusion.Windows.Forms.Tools.WizardControlPage[] {
                                                                                                         this.wizStart,
                                                                                                         this.wizInputs,
                                                                                                         this.wizError,
                                                                                                         this.wizFinished};
            this.wizardControl1.Help += new System.EventHandler(this.wizardControl1_Help);
            this.wizardControl1.Cancel += new System.EventHandler(this.wizardControl1_Cancel);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(369, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(61, 61);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.BackColor = System.Drawing.Color.White;
            this.gradientPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, new Syncfusion.Drawing.BrushInfoColorArrayList(new System.Drawing.Color[] {
                                                                                                                                                                                                          System.Drawing.SystemColors.Control,
                                                                                                                                                                                                          System.Drawing.Color.Empty,
                                                                                                                                                                                                          System.Drawing.Color.Empty,
                                                                                                                                                                                                          System.Drawing.Color.Empty,
                                                                                                                                                                                                          System.Drawing.Color.Empty}));
            this.gradientPanel1.BorderColor = System.Drawing.Color.Black;
            this.gradientPanel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gradientPanel1.Controls.Add(this.pictureBox1);
            this.gradientPanel1.Controls.Add(this.label1);
            this.gradientPanel1.Controls.Add(this.label2);
            this.gradientPanel1.Location = new System.Drawing.Point(0, 0);
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.Size = new System.Drawing.Size(440, 70);
            this.gradientPanel1.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(10, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(158, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Select input fields to validate";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(20, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 15);
            this.label2.TabIndex = 2;
            this.label2.Text = "Add input field to be validated.";
            // 
            // wizardContainer1
            // 
            this.wizardContainer1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.wizardContainer1.Controls.Add(this.wizStart);
            this.wizardContainer1.Controls.Add(this.wizInputs);
            this.wizardContainer1.Controls.Add(this.wizError);
            this.wizardContainer1.Controls.Add(this.wizFinished);
            this.wizardContainer1.Location = new System.Drawing.Point(0, 70);
            this.wizardContainer1.Name = "wizardContainer1";
            this.wizardContainer1.Size = new System.Drawing.Size(440, 159);
            this.wizardContainer1.TabIndex = 1;
            // 
            // wizStart
            // 
            this.wizStart.BackColor = System.Drawing.Color.White;
            this.wizStart.BackVisible = false;
            this.wizStart.BorderColor = System.Drawing.Color.Black;
            this.wizStart.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.wizStart.Controls.Add(this.label3);
            this.wizStart.Controls.Add(this.label4);
            this.wizStart.Controls.Add(this.pictureBox2);
            this.wizStart.Controls.Add(this.gradientPanel2);
            this.wizStart.Description = "This is the description of the Wizard Page";
            this.wizStart.FullPage = true;
            this.helpProvider1.SetHelpKeyword(this.wizStart, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.wizStart, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.wizStart.LayoutName = "Card1";
            this.wizStart.Location = new System.Drawing.Point(0, 0);
            this.wizStart.Name = "wizStart";
            this.wizStart.NextPage = null;
            this.wizStart.PreviousPage = null;
            this.helpProvider1.SetShowHelp(this.wizStart, true);
            this.wizStart.Size = new System.Drawing.Size(440, 159);
            this.wizStart.TabIndex = 0;
            this.wizStart.Title = "Page Title";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.Location = new System.Drawing.Point(184, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(280, 40);
            this.label3.TabIndex = 1;
            this.label3.Text = "Validate Form Input";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(264, 88);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(160, 88);
            this.label4.TabIndex = 2;
            this.label4.Text = "This wizard will help you validate information entered by the user into form field" +
                "s before saving it to a data source or processing it further.";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(8, 8);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(216, 208);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // gradientPanel2
            // 
            this.gradientPanel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, new Syncfusion.Drawing.BrushInfoColorArrayList(new System.Drawing.Color[] {
                                                                                                                                                                                                           System.Drawing.SystemColors.Control,
                                                                                                                                                                                                           System.Drawing.Color.Empty}));
            this.gradientPanel2.BorderColor = System.Drawing.Color.Black;
            this.gradientPanel2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gradientPanel2.Location = new System.Drawing.Point(0, 213);
            this.gradientPanel2.Name = "gradientPanel2";
            this.gradientPanel2.Size = new System.Drawing.Size(440, 16);
            this.gradientPanel2.TabIndex = 3;
            // 
            // wizInputs
            // 
            this.wizInputs.BackColor = System.Drawing.SystemColors.Control;
            this.wizInputs.BorderColor = System.Drawing.Color.Black;
            this.wizInputs.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.wizInputs.Controls.Add(this.btnEdit);
            this.wizInputs.Controls.Add(this.btnRemove);
            this.wizInputs.Controls.Add(this.btnAdd);
            this.wizInputs.Controls.Add(this.lstInputs);
            this.wizInputs.Description = "Add input field to be validated.";
            this.wizInputs.FullPage = false;
            this.wizInputs.LayoutName = "Card2";
            this.wizInputs.Location = new System.Drawing.Point(0, 0);
            this.wizInputs.Name = "wizInputs";
            this.wizInputs.NextEnabled = false;
            this.wizInputs.NextPage = null;
            this.wizInputs.PageLoad += new System.EventHandler(this.wizInputs_PageLoad);
            this.wizInputs.PreviousPage = null;
            this.wizInputs.Size = new System.Drawing.Size(440, 159);
            this.wizInputs.TabIndex = 1;
            this.wizInputs.Title = "Select input fields to validate";
            // 
            // btnEdit
            // 
            this.btnEdit.Enabled = false;
            this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnEdit, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.btnEdit, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.helpProvider1.SetHelpString(this.btnEdit, "Edit the currently selected validation.");
            this.btnEdit.Location = new System.Drawing.Point(320, 80);
            this.btnEdit.Name = "btnEdit";
            this.helpProvider1.SetShowHelp(this.btnEdit, true);
            this.btnEdit.Size = new System.Drawing.Size(72, 24);
            this.btnEdit.TabIndex = 3;
            this.btnEdit.Text = "Edit...";
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Enabled = false;
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnRemove, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.btnRemove, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.helpProvider1.SetHelpString(this.btnRemove, "Remove the currently selected validation from the validate list.");
            this.btnRemove.Location = new System.Drawing.Point(320, 48);
            this.btnRemove.Name = "btnRemove";
            this.helpProvider1.SetShowHelp(this.btnRemove, true);
            this.btnRemove.Size = new System.Drawing.Size(72, 24);
            this.btnRemove.TabIndex = 2;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnAdd, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.btnAdd, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.helpProvider1.SetHelpString(this.btnAdd, "Adds a new form input field to validate.");
            this.btnAdd.Location = new System.Drawing.Point(320, 16);
            this.btnAdd.Name = "btnAdd";
            this.helpProvider1.SetShowHelp(this.btnAdd, true);
            this.btnAdd.Size = new System.Drawing.Size(72, 24);
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "Add...";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lstInputs
            // 
            this.helpProvider1.SetHelpKeyword(this.lstInputs, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.lstInputs, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.helpProvider1.SetHelpString(this.lstInputs, "A list of all the form input fields that are to be validated, click add to add a n" +
                "ew form input to validate, select and click remove to remove a validation or edi" +
                "t to edit a validation.");
            this.lstInputs.Location = new System.Drawing.Point(48, 16);
            this.lstInputs.Name = "lstInputs";
            this.helpProvider1.SetShowHelp(this.lstInputs, true);
            this.lstInputs.Size = new System.Drawing.Size(256, 134);
            this.lstInputs.TabIndex = 0;
            this.lstInputs.DoubleClick += new System.EventHandler(this.btnEdit_Click);
            this.lstInputs.SelectedIndexChanged += new System.EventHandler(this.lstInputs_SelectedIndexChanged);
            // 
            // wizError
            // 
            this.wizError.BackColor = System.Drawing.SystemColors.Control;
            this.wizError.BorderColor = System.Drawing.Color.Black;
            this.wizError.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.wizError.CancelOverFinish = false;
            this.wizError.Controls.Add(this.label5);
            this.wizError.Controls.Add(this.txtPageErrors);
            this.wizError.Description = "Enter an error message to display if one or more of the form input fails to valid" +
                "ate.";
            this.wizError.FullPage = false;
            this.wizError.LayoutName = "Card3";
            this.wizError.Location = new System.Drawing.Point(0, 0);
            this.wizError.Name = "wizError";
            this.wizError.NextPage = null;
            this.wizError.PreviousPage = null;
            this.wizError.Size = new System.Drawing.Size(440, 159);
            this.wizError.TabIndex = 2;
            this.wizError.Title = "Error Message";
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
            this.label5.Location = new System.Drawing.Point(16, 104);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(360, 32);
            this.label5.TabIndex = 2;
            this.label5.Text = "You can include valid HTML characters to format the error message, i.e. <b>...</b>" +
                " for bold text or <font color=\"red\">...</font> for red text.";
            // 
            // txtPageErrors
            // 
            this.helpProvider1.SetHelpKeyword(this.txtPageErrors, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.txtPageErrors, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.helpProvider1.SetHelpString(this.txtPageErrors, "A general message to inform the user that one or more form field inputs have been" +
                " completed incorrectly.");
            this.txtPageErrors.Location = new System.Drawing.Point(16, 16);
            this.txtPageErrors.Multiline = true;
            this.txtPageErrors.Name = "txtPageErrors";
            this.helpProvider1.SetShowHelp(this.txtPageErrors, true);
            this.txtPageErrors.Size = new System.Drawing.Size(408, 80);
            this.txtPageErrors.TabIndex = 0;
            this.txtPageErrors.Text = "One or more input fields on the form has not been correctly completed.";
            // 
            // wizFinished
            // 
            this.wizFinished.BackColor = System.Drawing.Color.White;
            this.wizFinished.BorderColor = System.Drawing.Color.Black;
            this.wizFinished.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.wizFinished.CancelOverFinish = false;
            this.wizFinished.Controls.Add(this.gradientPanel3);
            this.wizFinished.Controls.Add(this.label7);
            this.wizFinished.Controls.Add(this.label6);
            this.wizFinished.Controls.Add(this.pictureBox3);
            this.wizFinished.Controls.Add(this.label8);
            this.wizFinished.Controls.Add(this.chkTrue);
            this.wizFinished.Controls.Add(this.chkFalse);
            this.wizFinished.Description = "This is the description of the Wizard Page";
            this.wizFinished.FullPage = true;
            this.wizFinished.LayoutName = "Card4";
            this.wizFinished.Location = new System.Drawing.Point(0, 0);
            this.wizFinished.Name = "wizFinished";
            this.wizFinished.NextPage = null;
            this.wizFinished.NextVisible = false;
            this.wizFinished.PreviousPage = null;
            this.wizFinished.Size = new System.Drawing.Size(440, 159);
            this.wizFinished.TabIndex = 3;
            this.wizFinished.Title = "Page Title";
            // 
            // gradientPanel3
            // 
            this.gradientPanel3.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, new Syncfusion.Drawing.BrushInfoColorArrayList(new System.Drawing.Color[] {
                                                                                                                                                                                                           System.Drawing.SystemColors.Control,
                                                                                                                                                                                                           System.Drawing.Color.Empty}));
            this.gradientPanel3.BorderColor = System.Drawing.Color.Black;
            this.gradientPanel3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gradientPanel3.Location = new System.Drawing.Point(0, 213);
            this.gradientPanel3.Name = "gradientPanel3";
            this.gradientPanel3.Size = new System.Drawing.Size(440, 16);
            this.gradientPanel3.TabIndex = 7;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(192, 128);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(240, 88);
            this.label7.TabIndex = 3;
            this.label7.Text = "You can now assign the values of the validate error messages to be displayed on t" +
                "he form by selecting form validation from the dynamic values section.  These val" +
                "ues will only be displayed if validation fails and the user is not redirected f" +
                "rom this page.";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(192, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(256, 32);
            this.label6.TabIndex = 2;
            this.label6.Text = "The wizard has collected all the information it needs to validate the pages form " +
                "fields.";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(0, 8);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(216, 208);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox3.TabIndex = 1;
            this.pictureBox3.TabStop = false;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(216, 40);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(224, 32);
            this.label8.TabIndex = 6;
            this.label8.Text = "You can add actions to be processed if the validation is successful and / or fail" +
                "s.";
            // 
            // chkTrue
            // 
            this.chkTrue.Checked = true;
            this.chkTrue.CheckState = System.Windows.Forms.CheckState.Checked;
            this.helpProvider1.SetHelpKeyword(this.chkTrue, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.chkTrue, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.helpProvider1.SetHelpString(this.chkTrue, "Check to add an action block for actions when all form input fields were entered cor" +
                "rectly.");
            this.chkTrue.Location = new System.Drawing.Point(224, 104);
            this.chkTrue.Name = "chkTrue";
            this.helpProvider1.SetShowHelp(this.chkTrue, true);
            this.chkTrue.Size = new System.Drawing.Size(224, 16);
            this.chkTrue.TabIndex = 5;
            this.chkTrue.Text = "Add actions if validation is successful";
            // 
            // chkFalse
            // 
            this.helpProvider1.SetHelpKeyword(this.chkFalse, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this.chkFalse, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.helpProvider1.SetHelpString(this.chkFalse, "Check to add actions if the validation fails, i.e. one or more of the form input f" +
                "ields was completed incorrectly.");
            this.chkFalse.Location = new System.Drawing.Point(224, 80);
            this.chkFalse.Name = "chkFalse";
            this.helpProvider1.SetShowHelp(this.chkFalse, true);
            this.chkFalse.Size = new System.Drawing.Size(208, 16);
            this.chkFalse.TabIndex = 4;
            this.chkFalse.Text = "Add actions if validation fails";
            // 
            // wizardControlPage1
            // 
            this.wizardControlPage1.BackColor = System.Drawing.SystemColors.Control;
            this.wizardControlPage1.BorderColor = System.Drawing.Color.Black;
            this.wizardControlPage1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.wizardControlPage1.Description = "This is the description of the Wizard Page";
            this.wizardControlPage1.FullPage = false;
            this.wizardControlPage1.LayoutName = "Card1";
            this.wizardControlPage1.Location = new System.Drawing.Point(0, 0);
            this.wizardControlPage1.Name = "wizardControlPage1";
            this.wizardControlPage1.NextPage = null;
            this.wizardControlPage1.PreviousPage = null;
            this.wizardControlPage1.Size = new System.Drawing.Size(592, 263);
            this.wizardControlPage1.TabIndex = 0;
            this.wizardControlPage1.Title = "Page Title";
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "C:\\Program Files\\Microsoft Visual Studio .NET 2003\\Common7\\IDE\\Help Files\\easyG" +
                "en2Help.chm";
            // 
            // Action
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(440, 270);
            this.Controls.Add(this.wizardControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.helpProvider1.SetHelpKeyword(this, "Validate Form Input");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Action";
            this.helpProvider1.SetShowHelp(this, true);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Validate Form Input";
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1.GridBagLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).EndInit();
            this.wizardControl1.ResumeLayout(false);
            this.gradientPanel1.ResumeLayout(false);
            this.wizardContainer1.ResumeLayout(false);
            this.wizStart.ResumeLayout(false);
            this.wizInputs.ResumeLayout(false);
            this.wizError.ResumeLayout(false);
            this.wizFinished.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Opens the wizard for a new validation. The page document must have a /page/tmp node
        /// holding the HTML file path; otherwise SelectSingleNode returns null and reading
        /// InnerText throws.
        /// </summary>
        public DialogResult ShowDialog(XmlDocument page, System.Xml.XmlNode xNode, int pageId)
        {
            this.pageDom = page;
            this.currentPageId = pageId;
            this.xNode = xNode;
            string fileName = pageDom.SelectSingleNode("/page/tmp").InnerText;
            formFields = this.GetFormInputs(fileName); 
            // A page with no named input, textarea or select inside a form yields an empty table.
            // The dialog is then never shown and the caller gets Cancel.
            if (formFields.Count < 1)
            {
                MessageBox.Show("There are no form fields on this page that can be checked using this action!",
                    "No form fields", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return DialogResult.Cancel;
            }
            return this.ShowDialog();
        }

        /// <summary>
        /// Opens the wizard on an existing validate_input element. Unlike ShowDialog, it shows the
        /// form whatever the number of form fields found.
        /// </summary>
        public DialogResult ShowDialogEdit(XmlDocument page, System.Xml.XmlNode inXmlNode, int pageId)
        {
            this.pageDom = page;
            this.currentPageId = pageId;
            this.xNode = inXmlNode;
            string fileName = pageDom.SelectSingleNode("/page/tmp").InnerText;
            formFields = this.GetFormInputs(fileName); 
            this.xEditNode = inXmlNode;
            // Each validate child is listed as name plus check in brackets, so name "email" with
            // check "required" becomes "email (required)". Two children with the same name and
            // check would make Hashtable.Add throw ArgumentException.
            XmlNodeList xNodes = inXmlNode.SelectNodes("validation/validate");
            string name, check, description;
            foreach (XmlNode xn in xNodes)
            {
                name = xn.SelectSingleNode("name").InnerText;
                check = xn.SelectSingleNode("check").InnerText;
                description = name + " (" + check + ")";
                this.lstInputs.Items.Add(description);
                this.inputs.Add(description, xn);
            }
            // The element must have a message child. The checkboxes then show whether true and
            // false branches exist.
            txtPageErrors.Text = inXmlNode.SelectSingleNode("message").InnerText;
            chkTrue.Checked = (inXmlNode.SelectSingleNode("true") != null);
            chkFalse.Checked = (inXmlNode.SelectSingleNode("false") != null);
            // Opens on the last page, so an unchanged validation can be finished at once, or the
            // user can step back to change it.
            this.wizardControl1.SelectedWizardPage = this.wizFinished;
            return this.ShowDialog();
        }
        
        /// <summary>
        /// Brackets are stripped from the error text so they don't clash with the outer pair. For
        /// example, error "email (required)" gives "Validation message (email required)".
        /// </summary>
        public static string GetDescription(XmlDocument page, XmlNode inXmlNode)
        {
            return "Validation message (" 
                + inXmlNode.SelectSingleNode("error").InnerText.Replace("(","").Replace(")","")
                + ")";
        }

        public static string GetActionDescription(XmlDocument page, XmlNode inXmlNode)
        {
            return "User input validation";
        }

        public static string GetValueDescription(XmlDocument page, XmlNode inXmlNode)
        {
            // Returns the error text unchanged, which GetInternalElement stores as the selected
            // output name.
            return inXmlNode.SelectSingleNode("error").InnerText;
        }

        private static TreeNode AddNode(XmlDocument dom, XmlNode inXmlNode, Hashtable images)
        {
            // Each nested action is drawn by its own plug-in. The element name finds the plug-in
            // entry, by id or else by name, and its dll must expose a type
            // Minotor.easyGen.PlugIns.Actions.Action with a GetAction(XmlDocument, XmlNode,
            // Hashtable) method.
            XmlNode actionNode = Preq.PlugInsDom.GetElementById(inXmlNode.Name);
            if (actionNode == null) 
            {
                actionNode = Preq.PlugInsDom.SelectSingleNode(
                    "/plugins/actions/action[@name='" + inXmlNode.Name + "']");
            }
            System.Reflection.Assembly assembly;
            assembly = System.Reflection.Assembly.LoadFrom(
                actionNode.Attributes["dll"].Value);
            Type type = assembly.GetType("Minotor.easyGen.PlugIns.Actions.Action");
            object o = Activator.CreateInstance( type );
            object[] args = new object[] {dom, inXmlNode, images};
            return (TreeNode)(type.InvokeMember("GetAction",
                System.Reflection.BindingFlags.InvokeMethod, null, o, args));
        }

        /// <summary>
        /// Builds the tree node for a validate_input element. Its Tag holds {flags, element}, with
        /// a "Validation successful" child and a "Validation failed" child for the true and false
        /// branches that exist. The images table must hold a "validate_input" entry, because
        /// unboxing a missing entry to int throws.
        /// </summary>
        public static TreeNode GetAction(XmlDocument page, System.Xml.XmlNode inXmlNode, System.Collections.Hashtable images)
        {
            TreeNode tn = new TreeNode();
            tn.Text = "Validate user form input";
            tn.ImageIndex = (int)images["validate_input"];
            tn.SelectedImageIndex = (int)images["validate_input"];
            // Flags start as noinsert with an XPath selector. The loop appends "checkforparent"
            // with no separator, giving
            // "noinsert{descendant::validate_input/error}checkforparent".
            string flags = "noinsert{descendant::validate_input/error}";
            foreach( XmlNode xn in inXmlNode.SelectNodes("validation/validate"))
            {
                // If checked against a form fieldname we need to place it after the form
                if ( xn.SelectSingleNode("check").InnerText == 
                    "the same as (comparison)" &&
                    xn.SelectSingleNode("condition/get_value") != null )
                {
                    // Only comparisons against a get_value source are inspected. POST, GET,
                    // SESSION and COOKIE sources leave the flags unchanged; any other type appends
                    // the flag once and stops the loop.
                    string sourceType = xn.SelectSingleNode(
                        "condition/get_value/type").InnerText;
                    if ( sourceType != "POST" &&
                        sourceType != "GET"  &&
                        sourceType != "SESSION"  &&
                        sourceType != "COOKIE")
                    {
                        flags += "checkforparent";
                        break;
                    }
                }
            }
            tn.Tag = new object[]{ flags, inXmlNode};
            XmlNode trueNode = inXmlNode.SelectSingleNode("true");
            // Image index 1 is fixed for both branch nodes. Only child elements that have their
            // own children are rendered, each by the plug-in that owns that element name through
            // AddNode.
            if (trueNode != null)
            {
            TreeNode trueTn = new TreeNode();
            trueTn.Text = "Validation successful";
            trueTn.ImageIndex = 1;
            trueTn.SelectedImageIndex = 1;
            trueTn.Tag = new object[]{ "nomoveallowdrop", trueNode};
            XmlNodeList childNodes = 
                inXmlNode.SelectSingleNode("true").ChildNodes;
            foreach(XmlNode cn in childNodes)
            {
                if (cn != null && cn.HasChildNodes)
                {
                    trueTn.Nodes.Add(AddNode(page, cn, images));
                }
            }
            tn.Nodes.Add(trueTn);
            }
            XmlNode falseNode = inXmlNode.SelectSingleNode("false");
            // Mirrors the true branch above for the actions run when validation fails.
            if (falseNode != null)
            {
            TreeNode falseTn = new TreeNode();
            falseTn.Text = "Validation failed";
            falseTn.ImageIndex = 1;
            falseTn.SelectedImageIndex = 1;
            falseTn.Tag = new object[]{ "nomoveallowdrop", falseNode};
            XmlNodeList childNodes = 
                inXmlNode.SelectSingleNode("false").ChildNodes;
            foreach(XmlNode cn in childNodes)
            {
                if (cn != null && cn.HasChildNodes)
                {
                    falseTn.Nodes.Add(AddNode(page, cn, images));
                }
            }
            tn.Nodes.Add(falseTn);
            }
            return tn;
        }

        /// <summary>
        /// Builds the element in the given page document: validation holds every stored validate
        /// node, then message, then the optional true and false branches. Because Hashtable.Values
        /// has no insertion order, the validate children may come out in a different order from
        /// lstInputs.
        /// </summary>
        public XmlNode GetElement(XmlDocument pageDocument)
        {
            XmlDocument doc = pageDocument;
            XmlElement xnActions = doc.CreateElement("validate_input");
            XmlElement xnVal = doc.CreateElement("validation");
            foreach (XmlNode xn in this.inputs.Values)
            {
                // AppendChild moves a node that already has a parent, so the nodes loaded by
                // ShowDialogEdit leave the old element and join the new one.
                xnVal.AppendChild(xn);
            }
            xnActions.AppendChild(xnVal);

            XmlElement xnErrorMessage = doc.CreateElement("message");
            xnErrorMessage.InnerText = this.txtPageErrors.Text;
            xnActions.AppendChild(xnErrorMessage);
            
            // When editing, the existing true branch is moved across so that its nested actions
            // survive; otherwise an empty branch is created. An unchecked box drops the branch
            // entirely.
            if (chkTrue.Checked) 
            {
            if (this.xEditNode != null && xEditNode.SelectSingleNode("true") != null)
                xnActions.AppendChild(xEditNode.SelectSingleNode("true"));
            else
            {
                XmlNode xnYes = doc.CreateElement("true");
                xnActions.AppendChild(xnYes);
            }
            }
            if (chkFalse.Checked) 
            {
            if (this.xEditNode != null && xEditNode.SelectSingleNode("false") != null)
                xnActions.AppendChild(xEditNode.SelectSingleNode("false"));
            else
            {
                XmlNode xnNo = doc.CreateElement("false");
                xnActions.AppendChild(xnNo);
            }
            }
            return xnActions;
        }

        /// <summary>
        /// Lists the values other actions can select. Two fixed entries come first, then each
        /// distinct validate name in document order: validations on email (required), email (valid
        /// email) and age give the two fixed entries, then "email", "age". Each validate must have
        /// a name child, since Current is read after MoveNext. The result is {label, "", names,
        /// null, null}.
        /// </summary>
        public static object[] GetActionOutputs(XmlDocument pageDom, System.Xml.XPath.XPathNavigator xPath)
        {
            Hashtable outputs = new Hashtable();
            System.Xml.XPath.XPathNodeIterator xpni = xPath.Select("validation/validate");
            ArrayList txtOutputs = new ArrayList();
            txtOutputs.Add("(general validation error message)");
            txtOutputs.Add("(repeater error message values)");
            System.Xml.XPath.XPathNavigator xpn;
            System.Xml.XPath.XPathNodeIterator xpni2;
            while (xpni.MoveNext())
            {
                xpn = xpni.Current;
                xpni2 = xpn.Select("name");
                xpni2.MoveNext();
                if (!txtOutputs.Contains(xpni2.Current.Value)) 
                {
                    txtOutputs.Add(xpni2.Current.Value);
                }
            }
            object[] output = new object[] 
                {"User input validation", "", txtOutputs.ToArray(),
                    null,null};
            return (output);
        }
        
        /// <summary>
        /// Wraps the chosen output name in validate_input/error, the shape that GetDescription and
        /// GetValueDescription read back.
        /// </summary>
        public static System.Xml.XmlNode GetInternalElement(XmlDocument pageDom,
            string pointer, string selection)
        {
            XmlNode xnReturn = pageDom.CreateElement("validate_input");
            XmlNode xnError = pageDom.CreateElement("error");
            xnError.InnerText = selection;
            xnReturn.AppendChild(xnError);
            return (xnReturn);
        }

        /// <summary>
        /// Scans the page's HTML tags in order. Fields count only after a form tag has been seen;
        /// each form tag sets the method used for the fields that follow, lower-cased, or "get"
        /// when it has no method attribute. The wait cursor is reset to Arrow after the scan.
        /// </summary>
        private Hashtable GetFormInputs(string filename)
        {
            this.Cursor = Cursors.WaitCursor;
            string formMethod = null;
            string inputType;
            string[] inputInfo;
            Hashtable fields = new Hashtable();
            Minotor.easyGen.HTML_Parser.ParseHTML parser = new Minotor.easyGen.HTML_Parser.ParseHTML();
            System.IO.StreamReader sr = new System.IO.StreamReader(filename);
            parser.Source = sr.ReadToEnd();
            sr.Close();

            while (!parser.Eof())
            {
                char token = parser.Parse();
                if (token == (char)Minotor.easyGen.HTML_Parser.HTMLChar.HTML_TAG) 
                {
                    // Get attributes for tag
                    Minotor.easyGen.HTML_Parser.AttributeList attrList = parser.GetTag();
                    if (attrList.Name.ToLower() == "form")
                    {
                        if (attrList.List.Contains( attrList["method"] )) 
                        {
                            formMethod = attrList["method"].Value.ToLower();
                        }
                        else
                        {
                            formMethod = "get";
                        }

                    }
                    else if (formMethod != null) 
                    {
                        // Only input, textarea and select tags with a name attribute are recorded,
                        // and a missing type attribute is stored as "".
                        if (attrList.Name.ToLower() == "input" ||
                            attrList.Name.ToLower() == "textarea" ||
                            attrList.Name.ToLower() == "select")
                        {
                            if (attrList.List.Contains(attrList["name"])) 
                            {
                                inputType = "";
                                if (attrList.List.Contains( attrList["type"])) 
                                {
                                    inputType = attrList["type"].Value;
                                }
                                inputInfo = new string[]{inputType, formMethod};
                                // The first tag for a name wins, so radio buttons sharing one name
                                // keep the first button's type and the method of its form.
                                if (!fields.ContainsKey(attrList["name"].Value)) 
                                {
                                    fields.Add(attrList["name"].Value, inputInfo);
                                }
                            }
                        }
                    }
                }
            }
            this.Cursor = Cursors.Arrow;
            return fields;

        }
                


        /// <summary>
        /// On OK the validation is keyed by "name (check)". An existing key only has its node
        /// replaced, so the list never shows duplicates. Adding one entry is enough to enable Next.
        /// </summary>
        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            DefineInput di = new DefineInput();
            DialogResult result = di.ShowDialog(pageDom, xNode, currentPageId, formFields);
            if (result == DialogResult.OK)
            {
                XmlNode validateNode = di.GetValidationXML();
                string name = validateNode.SelectSingleNode("name").InnerText;
                string check = validateNode.SelectSingleNode("check").InnerText;
                string description = name + " (" + check + ")";

                if (!this.inputs.ContainsKey(description))
                {
                    this.lstInputs.Items.Add(description);
                    this.inputs.Add(description, validateNode);
                }
                else
                {
                    this.inputs[description] = validateNode;
                }
                this.wizInputs.NextEnabled = true;
            }
        }

        /// <summary>
        /// Also handles double-click on the list. The entry is removed before the dialog opens, so
        /// a changed name or check is stored under its new key. On Cancel the original node goes
        /// back, appended at the end of the list.
        /// </summary>
        private void btnEdit_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = lstInputs.SelectedIndex;
            if (selectedIndex > -1)
            {
                DefineInput di = new DefineInput();

                XmlNode validateNode = (XmlNode)this.inputs[lstInputs.SelectedItem.ToString()];
                this.inputs.Remove(lstInputs.SelectedItem.ToString());
                lstInputs.Items.Remove(lstInputs.SelectedItem.ToString());
                DialogResult result = di.ShowDialogEdit(pageDom, xNode, currentPageId, validateNode, formFields);
                if (result == DialogResult.OK)
                {
                    validateNode = di.GetValidationXML();
                }

                string name = validateNode.SelectSingleNode("name").InnerText;
                string check = validateNode.SelectSingleNode("check").InnerText;
                string description = name + " (" + check + ")";
                // If the edited key already exists, for example after changing "email (required)"
                // to match an existing "email (valid email)", the two entries merge into one
                // holding the edited node.
                if (!this.inputs.ContainsKey(description))
                {
                    this.lstInputs.Items.Add(description);
                    this.inputs.Add(description, validateNode);
                }
                else
                {
                    this.inputs[description] = validateNode;
                }
            }
        }

        private void lstInputs_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Edit and Remove need a selection, so they follow whether any item is selected.
            if (this.lstInputs.SelectedIndex > -1)
            {
                btnEdit.Enabled = true;
                btnRemove.Enabled = true;
            }
            else
            {
                btnEdit.Enabled = false;
                btnRemove.Enabled = false;
            }
        }

        private void btnRemove_Click(object sender, System.EventArgs e)
        {
            // The field name is the text before the first space: "email (required)" gives "email".
            // When editing, a validate_input on the page whose error equals that name blocks
            // removal, unless another list entry shares the name with a different check and keeps
            // that name available.
            if (this.lstInputs.SelectedIndex > -1)
            {
                bool remove = true;
                string description = lstInputs.SelectedItem.ToString();
                // A name with an apostrophe is quoted with double quotes in the XPath below.
                string quote = (description.IndexOf("'") > -1)? "\"": "'";
                // It could be referenced on the page or parent
                if (xEditNode != null && 
                    pageDom.SelectSingleNode("descendant::validate_input[error=" + quote + 
                    description.Substring(0,description.IndexOf(" ")) + quote + "]") != null)
                {
                    bool referenced = true;
                    // Can we remove this validation?
                    foreach (string item in lstInputs.Items)
                    {
                        if (description.Substring(0,description.IndexOf(" ")) == 
                            item.Substring(0,item.IndexOf(" ")) && 
                            item != description)
                        {
                            referenced = false;
                            break;
                        }
                    }
                    if (referenced == true)
                    {
                        MessageBox.Show("You cannot remove validation '" + 
                            lstInputs.SelectedItem.ToString() + 
                            "' as it is referenced on the page or other actions rely on it!\nRemove any references to this validation before attempting to remove it.",
                            "Cannot remove validation", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        remove = false;
                    }
                }
                // Removing the last entry disables Next, because GetElement needs at least one
                // validation.
                if (remove) 
                {
                    inputs.Remove(description);
                    lstInputs.Items.Remove(lstInputs.SelectedItem.ToString());
                    if (lstInputs.Items.Count < 1) 
                    {
                        wizInputs.NextEnabled = false;
                    }
                }
            }
        }

        private void wizardControl1_Cancel(object sender, System.EventArgs e)
        {
            // Answering No sets DialogResult to None, which keeps the form open; Yes leaves the
            // Cancel result from the cancel button, so the form closes.
            if(DialogResult.No == MessageBox.Show(
                "Cancel wizard without adding action?",
                "Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                this.DialogResult = DialogResult.None;
            }
        }

        private void wizInputs_PageLoad(object sender, System.EventArgs e)
        {
            // The designer starts this page with Next disabled. It is enabled on entry only when
            // the list holds an entry, which in edit mode was filled before the page loads.
            if (lstInputs.Items.Count > 0)
            {
                wizInputs.NextEnabled = true;
            }
            else
            {
                wizInputs.NextEnabled = false;
            }
        }

        private void wizardControl1_Help(object sender, System.EventArgs e)
        {
            // Opens the help file path set in the constructor at the same "Validate Form Input"
            // keyword that the help provider uses for the form's controls.
            Help.ShowHelp(this, helpProvider1.HelpNamespace,
                System.Windows.Forms.HelpNavigator.KeywordIndex,
                "Validate Form Input");
        }


    }
}
