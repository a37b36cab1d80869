/*
 * Dialog for editing the condition of an If or Else If workflow step, either as one or two simple
 * comparisons joined by And/Or or as a free-text expression. The constructor loads the step's
 * saved parameters into an IfConfig, fills both comparison rows through initOperands and
 * PopulateSecondOperand, and opens in the mode the saved config used. btnOK_Click clears and
 * refills that same config object, checks advanced text against the task's step names and a
 * parser, then serializes it into the workflow's Parameters. For a brand-new If it can also insert
 * a matching End If step right after this one. Advanced text is shown to the user with AND/OR/=
 * and stored with &&/||/==.
 */
using System;
using System.Collections.Generic;

namespace TelleRa.DotNet.Workflow {
  public class frmIfConfigure : System.Windows.Forms.Form {
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.RadioButton rdoSimple;
    private System.Windows.Forms.RadioButton rdoAdvanced;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox cbOperatorA;
    private System.Windows.Forms.ComboBox cbOperator;
    private System.Windows.Forms.ComboBox cmbLogicalOp;
    private System.Windows.Forms.Label lblExample;
    private System.Windows.Forms.TableLayoutPanel pnlSimple;
    private System.Windows.Forms.ContextMenu operators;
    private TelleRa.DotNet.Controls.StepContextMenu stepMenu;
    private TelleRa.DotNet.Controls.CommonStepCombo cbOperand2A;
    private TelleRa.DotNet.Controls.CommonStepCombo cbOperand1A;
    private TelleRa.DotNet.Controls.CommonStepCombo cbOperand2;
    private TelleRa.DotNet.Controls.CommonStepCombo cbOperand1;
    private TelleRa.DotNet.Controls.CommonSQLConfigure txtFormula;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TableLayoutPanel pnlAdvanced;
    private TelleRa.DotNet.Controls.DropDownButton btnSelectStep;
    private TelleRa.DotNet.Controls.DropDownButton btnSelectOperator;
    /// <summary>
    /// The condition being edited. Its Operator, Operand1 and Operand2 lists are parallel, with
    /// position 0 for the first row and position 1 for the optional second row.
    /// </summary>
    private TelleRa.DotNet.Workflow.IfConfig config;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private TelleRa.Help.MFHelpButton btnMFHelp;
    private bool elseIf = false;
    /// <summary>
    /// True only for a plain If whose workflow had no saved parameters. It decides whether
    /// chkCreateEndIf is shown and whether an End If can be inserted on OK.
    /// </summary>
    private bool isNewIf;
    private System.Windows.Forms.CheckBox chkCreateEndIf;
    private TelleRa.DotNet.Authoring.LibraryWorkflow workflow;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// InitializeComponent must run first, because the lines after it set values on the
    /// designer-created checkbox and combos.
    /// </summary>
    public frmIfConfigure(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, bool ElseIf) {
      // 
      // Required for Windows Form Designer support
      // 
      InitializeComponent();
      elseIf = ElseIf;
      workflow = Workflow;
      if (elseIf) {
        this.config = IfConfig.GetConfig(Workflow.Parameters);
        this.Text = "Else Branch If";
      } else {
        this.config = IfConfig.GetConfig(Workflow.Parameters);
        // Null parameters mean this step has never been configured, so it is treated as a new If.
        if (Workflow.Parameters == null) {
          isNewIf = true;
        }
        // The End If checkbox starts from the remembered app setting, which defaults to true when
        // unset.
        chkCreateEndIf.Checked = TelleRa.DotNet.Utility.AppSettings.GetSetting<bool>("IF_AUTOENDIF", true);
      }
      // Items with a string Tag insert that Tag with "?" as the placeholder; for example CONTAINS
      // inserts ` CONTAINS "?"`. Items without a Tag insert their trimmed text, such as ">=".
      operators = new System.Windows.Forms.ContextMenu();
      operators.MenuItems.Add(" ( ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" ) ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" = ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" >= ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" <= ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" <> ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" > ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" < ", new EventHandler(MenuOperator_Click));
      operators.MenuItems.Add(" AND ", new EventHandler(MenuOperator_Click)); operators.MenuItems[operators.MenuItems.Count - 1].Tag = " AND ";
      operators.MenuItems.Add(" OR ", new EventHandler(MenuOperator_Click)); operators.MenuItems[operators.MenuItems.Count - 1].Tag = " OR ";
      operators.MenuItems.Add(" CONTAINS ", new EventHandler(MenuOperator_Click)); operators.MenuItems[operators.MenuItems.Count - 1].Tag = " CONTAINS \"?\"";
      operators.MenuItems.Add(" BEGINSWITH ", new EventHandler(MenuOperator_Click)); operators.MenuItems[operators.MenuItems.Count - 1].Tag = " BEGINSWITH \"?\"";
      operators.MenuItems.Add(" ENDSWITH ", new EventHandler(MenuOperator_Click)); operators.MenuItems[operators.MenuItems.Count - 1].Tag = " ENDSWITH \"?\"";
      // Row 0 is the first comparison and row 1 is the one shown after the And/Or combo.
      this.initOperands(cbOperand1, cbOperand2, cbOperator, 0);
      this.initOperands(cbOperand1A, cbOperand2A, cbOperatorA, 1);
      stepMenu = new TelleRa.DotNet.Controls.StepContextMenu(Workflow.TaskDesigner, false);
      stepMenu.StepClicked += new TelleRa.DotNet.Controls.StepContextMenu.StepClickedHandler(stepMenu_StepClicked);
      // Stored parser text is turned back into display form. For example, "a == 1 || b == 2"
      // becomes "a = 1 OR b = 2".
      if (config.Advanced != null && config.Advanced.Length > 0) {
        string tmp = config.Advanced.Replace("||", "OR");
        tmp = tmp.Replace("&&", "AND");
        tmp = tmp.Replace("==", "=");
        txtFormula.Bind(tmp, Workflow.DBConnection, Workflow.TaskDesigner, false);
        rdoAdvanced.Checked = true;
      } else {
        // Index 0 is the blank entry (no second comparison), 1 is And and 2 is Or. Only the first
        // Aggregate entry is read.
        this.cmbLogicalOp.SelectedIndex = 0;
        if (config.Aggregate.Count > 0) {
          if (config.Aggregate[0].ToUpper() == "AND") {
            this.cmbLogicalOp.SelectedIndex = 1;
          } else if (config.Aggregate[0].ToUpper() == "OR") {
            this.cmbLogicalOp.SelectedIndex = 2;
          }
        }
        rdoSimple.Checked = true;
      }
      // Applies panel visibility, second-row enabling and End If checkbox visibility for the
      // starting state.
      EnableControls();
    }

    /// <summary>
    /// Pads the config lists so position index exists, filling gaps with "==" and "". For example,
    /// a config holding one comparison gets a second "==", "" and "" when index is 1. It then
    /// rebuilds the operator list, binds both operands and loads the saved values; exceptions while
    /// loading values are swallowed, so the defaults remain.
    /// </summary>
    private void initOperands(TelleRa.DotNet.Controls.CommonStepCombo operand1, TelleRa.DotNet.Controls.CommonStepCombo operand2, System.Windows.Forms.ComboBox Operator, int index) {
      operand1.Items.Clear();
      operand1.AddCustomValue("", "");
      if ((this.config.Operator.Count - 1) < index) {
        this.config.Operator.Add("==");
      }
      if ((this.config.Operand1.Count - 1) < index) {
        this.config.Operand1.Add("");
      }
      if ((this.config.Operand2.Count - 1) < index) {
        this.config.Operand2.Add("");
      }
      // The designer-added operator strings are replaced here by the entries from MFOperators.
      // Each entry stores its key as the value.
      Operator.Items.Clear();
      foreach (string key in TelleRa.DotNet.MFOperators.GetOperators()) {
        Operator.Items.Add(new TelleRa.DotNet.ListEntry<string>(TelleRa.DotNet.MFOperators.GetDisplayName(key), key));
        if (index < config.Operator.Count && config.Operator[index] == key) {
          Operator.SelectedIndex = Operator.Items.Count - 1;
        }
      }
      // If no saved key matched, the first operator is selected.
      if (Operator.SelectedIndex == -1) {
        Operator.SelectedIndex = 0;
      }
      operand1.Bind(this.workflow.TaskDesigner, null, new TelleRa.AppRuntime.ResultType[] { TelleRa.AppRuntime.ResultType.VarTempString, TelleRa.AppRuntime.ResultType.VarTempNumeric, TelleRa.AppRuntime.ResultType.ScalarVariable });
      try {
        if (index < config.Operand1.Count) {
          operand1.Value = config.Operand1[index].ToString();
        }
        // This must come before operand2.Value is set, because PopulateSecondOperand clears
        // operand2's items and rebinds it.
        this.PopulateSecondOperand(operand1, operand2);
        if (index < config.Operand2.Count) {
          operand2.Value = config.Operand2[index].ToString();
        }
      } catch {
      }
    }

    /// <summary>
    /// Looks up the step chosen in operand1. If that step has a static list, its entries become
    /// choices in operand2. The text typed into operand2 is saved before clearing and restored
    /// after binding.
    /// </summary>
    public void PopulateSecondOperand(TelleRa.DotNet.Controls.CommonStepCombo operand1, TelleRa.DotNet.Controls.CommonStepCombo operand2) {
      string OperandStep = operand1.StepName;
      TelleRa.DotNet.Authoring.LibraryStep step1 = OperandStep == null ? null : workflow.ParentTask.LibrarySteps[OperandStep];
      string op2text = operand2.Text;
      operand2.Items.Clear();
      operand2.AddCustomValue("", "");
      if (step1 != null) {
        if (step1.HasList) {
          if (step1.ListDefinition.ListType == TelleRa.Database.ListType.Static) {
            for (int i = 0; i < step1.ListDefinition.Count; i++) {
              object dbvalue = step1.ListDefinition.GetDatabaseValue(i);
              string displayName = step1.ListDefinition.GetDisplayName(i);
              // The label shows the database value in brackets when it differs from the display
              // name. For example, value 1 with name "Yes" is listed as "Yes (1)" and stores "1";
              // equal values are listed by name only.
              operand2.AddCustomValue(dbvalue.ToString() != displayName ? displayName + " (" + dbvalue.ToString() + ")" : displayName, dbvalue.ToString());
            }
          }
        }
      }
      operand2.Bind(this.workflow.TaskDesigner, null, new TelleRa.AppRuntime.ResultType[] {TelleRa.AppRuntime.ResultType.VarTempString,TelleRa.AppRuntime.ResultType.VarTempNumeric,TelleRa.AppRuntime.ResultType.ScalarVariable});
      operand2.Text = op2text;
    }

    /// <summary>
    /// The second row can be used only when And or Or is chosen. Only the panel for the checked
    /// mode is shown.
    /// </summary>
    private void EnableControls() {
      this.cbOperand1A.Enabled = cmbLogicalOp.SelectedIndex > 0;
      this.cbOperand2A.Enabled = cmbLogicalOp.SelectedIndex > 0;
      this.cbOperatorA.Enabled = cmbLogicalOp.SelectedIndex > 0;
      this.pnlSimple.Visible = this.rdoSimple.Checked;
      this.pnlAdvanced.Visible = this.rdoAdvanced.Checked;
      this.chkCreateEndIf.Visible = isNewIf;
    }
    private void rdoSimple_CheckedChanged(object sender, System.EventArgs e) {
      this.EnableControls();
    }
    /// <summary>
    /// Turns AND/OR into &amp;&amp;/|| without touching step references or quoted text. For
    /// example, `{S:Total} = 0 or "and"` becomes `[0] = 0 or [1]`, then `[0] = 0 || [1]` after
    /// uppercasing, then `{S:Total} = 0 || "and"`.
    /// </summary>
    private string convertAdvancedStringForParser(string source) {
      Dictionary<string, string> steps = new Dictionary<string, string>();
      source = this.convertStepsToIndices(source, steps);
      source = source.ToUpper().Replace("OR", "||");
      source = source.ToUpper().Replace("AND", "&&");
      source = this.convertIndicesToSteps(source, steps);
      return source;
    }
    private string convertStepsToIndices(string source, Dictionary<string, string> steps) {
      // Matches {S:...} step tokens or double-quoted text, lazily, so adjacent tokens are matched
      // separately.
      System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(@"(\{S\:(.*?)\})|\""(.*?)\""");
      System.Text.RegularExpressions.MatchCollection matches = regEx.Matches(source);
      for (int i = 0; i < matches.Count; i++) {
        string name = "[" + i + "]";
        System.Text.RegularExpressions.Match match = matches[i];
        steps.Add(name, match.Value);
        // Replace swaps every occurrence of the matched text. Each placeholder key "[i]" is unique
        // because it comes from the loop index.
        source = source.Replace(match.Value, name);
      }
      return source;
    }
    private string convertIndicesToSteps(string source, Dictionary<string, string> steps) {
      // Placeholders are put back in the order they were added, so each returns the exact text it
      // replaced.
      foreach (string key in steps.Keys) {
        string value = steps[key];
        source = source.Replace(key, value);
      }
      return source;
    }
    private void btnOK_Click(object sender, System.EventArgs e) {
      // All four lists are emptied first. In advanced mode they stay empty, and in simple mode
      // they are replaced by fresh lists below.
      this.config.Aggregate.Clear();
      this.config.Operator.Clear();
      this.config.Operand1.Clear();
      this.config.Operand2.Clear();

      if (rdoAdvanced.Checked) {
        // Each step referenced in the expression must exist in the parent task. The expression
        // must then pass the parser test before its tokens are stored.
        this.config.Advanced = this.convertAdvancedStringForParser(txtFormula.SQL.Trim());
        try {
          //Test the expression, and make sure Parsing passes.
          string tokenList = this.config.Advanced.Clone().ToString();
          string[] stepRefs = TelleRa.DotNet.Utility.GetStepReferences(tokenList);
          foreach (string step in stepRefs) {
            if (!this.workflow.ParentTask.LibrarySteps.HasStepName(step)) {
              TelleRa.DotNet.Err.ShowError(this, "The step \"" + step + "\" in the input is not a valid step name.", System.Windows.Forms.MessageBoxIcon.Warning);
              this.txtFormula.Focus();
              // Returning here and in the catch skips SaveToBytes, so the workflow's Parameters
              // keep their earlier value and the dialog stays open.
              return;
            }
          }
          TelleRa.DotNet.RPNParser.RPNParser parser = new TelleRa.DotNet.RPNParser.RPNParser();
          parser.TestExpression(tokenList, true);
          TelleRa.DotNet.RPNParser.RPNParser CTParser = new TelleRa.DotNet.RPNParser.RPNParser();
          config.AdvancedTokens = CTParser.GetTokens(config.Advanced, true);
        } catch (Exception ex) {
          System.Windows.Forms.MessageBox.Show("The advanced expression is malformed.  Error message: " + ex.Message, "If Function", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
          return;
        }
      } else {
        // Clearing Advanced makes the constructor open in simple mode next time.
        this.config.Advanced = "";
        // Identical operand values are rejected, including when both are empty.
        if (cbOperand1.Value == cbOperand2.Value) {
          System.Windows.Forms.MessageBox.Show("You've chosen to compare two of the same value.  Please specify two different items to compare.", "If Function", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
          return;
        }

        List<string> Operand1 = new List<string>();
        List<string> Operand2 = new List<string>();
        List<string> Operator = new List<string>();
        List<string> aggregator = new List<string>();

        Operand1.Add(cbOperand1.Value);
        Operand2.Add(cbOperand2.Value);
        Operator.Add(((TelleRa.DotNet.ListEntry<string>)this.cbOperator.SelectedItem).Value);

        // Aggregate always gets exactly one entry, either "AND", "OR" or "". That matches the
        // constructor, which reads Aggregate[0].
        if (this.cmbLogicalOp.SelectedIndex > 0) {
          aggregator.Add(this.cmbLogicalOp.SelectedItem.ToString().ToUpper());
          Operator.Add(((TelleRa.DotNet.ListEntry<string>)this.cbOperatorA.SelectedItem).Value);
          Operand1.Add(cbOperand1A.Value);
          Operand2.Add(cbOperand2A.Value);
        } else {
          aggregator.Add("");
        }
        this.config.Operand1 = Operand1;
        this.config.Operand2 = Operand2;
        this.config.Operator = Operator;
        this.config.Aggregate = aggregator;
      }
      // This is the point where the edited condition is written back to the step.
      this.workflow.Parameters = this.config.SaveToBytes();
      // The checkbox choice is remembered as the next default. The End If step "*EIF" is inserted
      // at EvaluationOrder + 1, directly after this step. If the insert fails, an error is shown,
      // but the dialog still closes with OK because the parameters are already saved.
      if (this.isNewIf && this.chkCreateEndIf.Visible) {
        TelleRa.DotNet.Utility.AppSettings.SetSetting("IF_AUTOENDIF", this.chkCreateEndIf.Checked);
        try {
          if (this.chkCreateEndIf.Checked) {
            workflow.Parent.Insert(this.workflow.EvaluationOrder + 1, "*EIF", workflow.WorkflowType,null);
          }
        } catch (Exception ex) {
          TelleRa.DotNet.Err.ShowError(this, "Unexpected error while attempting to create matching End If: "+ex.Message);
        }
      }
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.Close();
    }
    private void btnCancel_Click(object sender, System.EventArgs e) {
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Close();
    }
    private void cbOperand1_SelectedIndexChanged(object sender, System.EventArgs e) {
      this.PopulateSecondOperand(this.cbOperand1, this.cbOperand2);
    }
    private void cbOperand1A_SelectedIndexChanged(object sender, System.EventArgs e) {
      this.PopulateSecondOperand(this.cbOperand1A, this.cbOperand2A);
    }
    /// <summary>
    /// Shared handler for every item in the operators menu. The Tag/Text choice follows the rule
    /// set up in the constructor.
    /// </summary>
    private void MenuOperator_Click(object sender,EventArgs e) {
      System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;
      if (item.Tag != null && item.Tag is string) {
        this.txtFormula.InsertText(item.Tag.ToString(), "?");
      } else {
        this.txtFormula.InsertText(item.Text.Trim(), null);
      }
      this.txtFormula.Focus();
    }
    private void stepMenu_StepClicked(string StepName, bool NewStep) {
      TelleRa.DotNet.Authoring.LibraryStep Step = workflow.ParentTask.LibrarySteps[StepName];
      // Adds a reference to the clicked step to the formula text and returns focus to the editor.
      txtFormula.AddStep(StepName, false);
      this.txtFormula.Focus();
    }

    private void btnSelectOperator_Click(object sender, EventArgs e) {
      // The menu opens directly below the button's lower edge.
      operators.Show(btnSelectOperator, new System.Drawing.Point(0, this.btnSelectOperator.Height));
    }

    private void btnSelectStep_Click(object sender, EventArgs e) {
      this.stepMenu.Show(this.btnSelectStep);
    }

    private void cmbLogicalOp_SelectedIndexChanged(object sender, EventArgs e) {
      EnableControls();
    }

    /// <summary>
    /// Detaches the handler added in the constructor. This works because delegates with the same
    /// target and method compare equal.
    /// </summary>
    private void frmIfConfigure_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
      this.stepMenu.StepClicked -= new TelleRa.DotNet.Controls.StepContextMenu.StepClickedHandler(stepMenu_StepClicked);
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.rdoSimple = new System.Windows.Forms.RadioButton();
      this.rdoAdvanced = new System.Windows.Forms.RadioButton();
      this.pnlSimple = new System.Windows.Forms.TableLayoutPanel();
      this.cbOperand2A = new TelleRa.DotNet.Controls.CommonStepCombo();
      this.label2 = new System.Windows.Forms.Label();
      this.cbOperand1A = new TelleRa.DotNet.Controls.CommonStepCombo();
      this.cbOperand2 = new TelleRa.DotNet.Controls.CommonStepCombo();
      this.cbOperand1 = new TelleRa.DotNet.Controls.CommonStepCombo();
      this.cbOperator = new System.Windows.Forms.ComboBox();
      this.cbOperatorA = new System.Windows.Forms.ComboBox();
      this.cmbLogicalOp = new System.Windows.Forms.ComboBox();
      this.lblExample = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.btnMFHelp = new TelleRa.Help.MFHelpButton();
      this.pnlAdvanced = new System.Windows.Forms.TableLayoutPanel();
      this.chkCreateEndIf = new System.Windows.Forms.CheckBox();
      this.txtFormula = new TelleRa.DotNet.Controls.CommonSQLConfigure();
      this.btnSelectStep = new TelleRa.DotNet.Controls.DropDownButton();
      this.btnSelectOperator = new TelleRa.DotNet.Controls.DropDownButton();
      this.pnlSimple.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.pnlAdvanced.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.AutoSize = true;
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(451, 28);
      this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(76, 25);
      this.btnCancel.TabIndex = 3;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOK.AutoSize = true;
      this.btnOK.Location = new System.Drawing.Point(451, 0);
      this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(76, 25);
      this.btnOK.TabIndex = 2;
      this.btnOK.Text = "OK";
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // rdoSimple
      // 
      this.rdoSimple.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.rdoSimple.AutoSize = true;
      this.rdoSimple.Location = new System.Drawing.Point(3, 4);
      this.rdoSimple.Name = "rdoSimple";
      this.rdoSimple.Size = new System.Drawing.Size(128, 19);
      this.rdoSimple.TabIndex = 0;
      this.rdoSimple.Text = "&Simple condition(s)";
      this.rdoSimple.CheckedChanged += new System.EventHandler(this.rdoSimple_CheckedChanged);
      // 
      // rdoAdvanced
      // 
      this.rdoAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.rdoAdvanced.AutoSize = true;
      this.rdoAdvanced.Location = new System.Drawing.Point(3, 32);
      this.rdoAdvanced.Name = "rdoAdvanced";
      this.rdoAdvanced.Size = new System.Drawing.Size(191, 19);
      this.rdoAdvanced.TabIndex = 1;
      this.rdoAdvanced.Text = "&Complex conditional statement";
      this.rdoAdvanced.CheckedChanged += new System.EventHandler(this.rdoSimple_CheckedChanged);
      // 
      // pnlSimple
      // 
      this.pnlSimple.AutoSize = true;
      this.pnlSimple.ColumnCount = 4;
      this.pnlSimple.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlSimple.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlSimple.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlSimple.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlSimple.Controls.Add(this.cbOperand2A, 3, 2);
      this.pnlSimple.Controls.Add(this.label2, 0, 0);
      this.pnlSimple.Controls.Add(this.cbOperand1A, 1, 2);
      this.pnlSimple.Controls.Add(this.cbOperand2, 3, 1);
      this.pnlSimple.Controls.Add(this.cbOperand1, 1, 1);
      this.pnlSimple.Controls.Add(this.cbOperator, 2, 1);
      this.pnlSimple.Controls.Add(this.cbOperatorA, 2, 2);
      this.pnlSimple.Controls.Add(this.cmbLogicalOp, 0, 2);
      this.pnlSimple.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlSimple.Location = new System.Drawing.Point(7, 91);
      this.pnlSimple.Name = "pnlSimple";
      this.pnlSimple.RowCount = 3;
      this.pnlSimple.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlSimple.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlSimple.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlSimple.Size = new System.Drawing.Size(527, 76);
      this.pnlSimple.TabIndex = 1;
      // 
      // cbOperand2A
      // 
      this.cbOperand2A.AllowCustomValues = true;
      this.cbOperand2A.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.cbOperand2A.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.cbOperand2A.FormattingEnabled = true;
      this.cbOperand2A.Location = new System.Drawing.Point(377, 49);
      this.cbOperand2A.Name = "cbOperand2A";
      this.cbOperand2A.ShowStepContextMenu = true;
      this.cbOperand2A.Size = new System.Drawing.Size(147, 24);
      this.cbOperand2A.StepName = null;
      this.cbOperand2A.TabIndex = 6;
      this.cbOperand2A.Value = "";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.pnlSimple.SetColumnSpan(this.label2, 4);
      this.label2.Location = new System.Drawing.Point(0, 0);
      this.label2.Margin = new System.Windows.Forms.Padding(0, 0, 3, 1);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(274, 15);
      this.label2.TabIndex = 0;
      this.label2.Text = "&Perform the following section of workflow when....";
      // 
      // cbOperand1A
      // 
      this.cbOperand1A.AllowCustomValues = true;
      this.cbOperand1A.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.cbOperand1A.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.cbOperand1A.FormattingEnabled = true;
      this.cbOperand1A.Location = new System.Drawing.Point(61, 49);
      this.cbOperand1A.Name = "cbOperand1A";
      this.cbOperand1A.ShowStepContextMenu = true;
      this.cbOperand1A.Size = new System.Drawing.Size(147, 24);
      this.cbOperand1A.StepName = null;
      this.cbOperand1A.TabIndex = 4;
      this.cbOperand1A.Value = "";
      this.cbOperand1A.SelectedIndexChanged += new System.EventHandler(this.cbOperand1A_SelectedIndexChanged);
      // 
      // cbOperand2
      // 
      this.cbOperand2.AllowCustomValues = true;
      this.cbOperand2.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.cbOperand2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.cbOperand2.FormattingEnabled = true;
      this.cbOperand2.Location = new System.Drawing.Point(377, 19);
      this.cbOperand2.Name = "cbOperand2";
      this.cbOperand2.ShowStepContextMenu = true;
      this.cbOperand2.Size = new System.Drawing.Size(147, 24);
      this.cbOperand2.StepName = null;
      this.cbOperand2.TabIndex = 2;
      this.cbOperand2.Value = "";
      // 
      // cbOperand1
      // 
      this.cbOperand1.AllowCustomValues = true;
      this.cbOperand1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.cbOperand1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.cbOperand1.FormattingEnabled = true;
      this.cbOperand1.Location = new System.Drawing.Point(61, 19);
      this.cbOperand1.Name = "cbOperand1";
      this.cbOperand1.ShowStepContextMenu = true;
      this.cbOperand1.Size = new System.Drawing.Size(147, 24);
      this.cbOperand1.StepName = null;
      this.cbOperand1.TabIndex = 0;
      this.cbOperand1.Value = "";
      this.cbOperand1.SelectedIndexChanged += new System.EventHandler(this.cbOperand1_SelectedIndexChanged);
      // 
      // cbOperator
      // 
      this.cbOperator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.cbOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbOperator.Items.AddRange(new object[] {
            "equals                                                                ==",
            "does not equal                                                   !=",
            "is greater than                                                   >>",
            "is greater than or equal to                                 >=",
            "is less than                                                          <<",
            "is less than or equal to                                        <="});
      this.cbOperator.Location = new System.Drawing.Point(214, 19);
      this.cbOperator.Name = "cbOperator";
      this.cbOperator.Size = new System.Drawing.Size(157, 23);
      this.cbOperator.TabIndex = 1;
      // 
      // cbOperatorA
      // 
      this.cbOperatorA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.cbOperatorA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbOperatorA.Items.AddRange(new object[] {
            "equals                                                                ==",
            "does not equal                                                   !=",
            "is greater than                                                   >>",
            "is greater than or equal to                                 >=",
            "is less than                                                          <<",
            "is less than or equal to                                        <="});
      this.cbOperatorA.Location = new System.Drawing.Point(214, 49);
      this.cbOperatorA.Name = "cbOperatorA";
      this.cbOperatorA.Size = new System.Drawing.Size(157, 23);
      this.cbOperatorA.TabIndex = 5;
      // 
      // cmbLogicalOp
      // 
      this.cmbLogicalOp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.cmbLogicalOp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbLogicalOp.Items.AddRange(new object[] {
            "",
            "And",
            "Or"});
      this.cmbLogicalOp.Location = new System.Drawing.Point(3, 49);
      this.cmbLogicalOp.Name = "cmbLogicalOp";
      this.cmbLogicalOp.Size = new System.Drawing.Size(52, 23);
      this.cmbLogicalOp.TabIndex = 3;
      this.cmbLogicalOp.SelectedIndexChanged += new System.EventHandler(this.cmbLogicalOp_SelectedIndexChanged);
      // 
      // lblExample
      // 
      this.lblExample.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.pnlAdvanced.SetColumnSpan(this.lblExample, 3);
      this.lblExample.ForeColor = System.Drawing.SystemColors.GrayText;
      this.lblExample.Location = new System.Drawing.Point(0, 128);
      this.lblExample.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.lblExample.Name = "lblExample";
      this.lblExample.Size = new System.Drawing.Size(524, 20);
      this.lblExample.TabIndex = 7;
      this.lblExample.Text = "Hint: Example: (stepTotal = 0) OR (stepTotal > 10000)";
      this.lblExample.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(0, 13);
      this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 1);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(271, 15);
      this.label1.TabIndex = 0;
      this.label1.Text = "&Perform the following section of workflow when...";
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.AutoSize = true;
      this.tableLayoutPanel1.ColumnCount = 2;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.Controls.Add(this.btnMFHelp, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.rdoSimple, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.btnCancel, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.rdoAdvanced, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 7);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 3;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(527, 84);
      this.tableLayoutPanel1.TabIndex = 0;
      // 
      // btnMFHelp
      // 
      this.btnMFHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnMFHelp.AutoSize = true;
      this.btnMFHelp.BackColor = System.Drawing.SystemColors.Control;
      this.btnMFHelp.HelpID = "WF_IF";
      this.btnMFHelp.Location = new System.Drawing.Point(451, 56);
      this.btnMFHelp.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
      this.btnMFHelp.Name = "btnMFHelp";
      this.btnMFHelp.Size = new System.Drawing.Size(76, 25);
      this.btnMFHelp.TabIndex = 4;
      this.btnMFHelp.Text = "&Help";
      this.btnMFHelp.UseVisualStyleBackColor = true;
      // 
      // pnlAdvanced
      // 
      this.pnlAdvanced.ColumnCount = 3;
      this.pnlAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlAdvanced.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.pnlAdvanced.Controls.Add(this.txtFormula, 0, 1);
      this.pnlAdvanced.Controls.Add(this.lblExample, 0, 2);
      this.pnlAdvanced.Controls.Add(this.label1, 0, 0);
      this.pnlAdvanced.Controls.Add(this.btnSelectStep, 1, 0);
      this.pnlAdvanced.Controls.Add(this.btnSelectOperator, 2, 0);
      this.pnlAdvanced.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlAdvanced.Location = new System.Drawing.Point(7, 167);
      this.pnlAdvanced.Name = "pnlAdvanced";
      this.pnlAdvanced.RowCount = 3;
      this.pnlAdvanced.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnlAdvanced.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnlAdvanced.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.pnlAdvanced.Size = new System.Drawing.Size(527, 148);
      this.pnlAdvanced.TabIndex = 17;
      // 
      // chkCreateEndIf
      // 
      this.chkCreateEndIf.AutoSize = true;
      this.chkCreateEndIf.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.chkCreateEndIf.Location = new System.Drawing.Point(7, 315);
      this.chkCreateEndIf.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
      this.chkCreateEndIf.Name = "chkCreateEndIf";
      this.chkCreateEndIf.Padding = new System.Windows.Forms.Padding(3, 3, 0, 0);
      this.chkCreateEndIf.Size = new System.Drawing.Size(527, 22);
      this.chkCreateEndIf.TabIndex = 2;
      this.chkCreateEndIf.Text = "&Automatically create the matching End If";
      this.chkCreateEndIf.UseVisualStyleBackColor = true;
      // 
      // txtFormula
      // 
      this.txtFormula.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlAdvanced.SetColumnSpan(this.txtFormula, 3);
      this.txtFormula.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txtFormula.Location = new System.Drawing.Point(0, 29);
      this.txtFormula.Margin = new System.Windows.Forms.Padding(0);
      this.txtFormula.MaxLength = 2147483647;
      this.txtFormula.Multiline = true;
      this.txtFormula.Name = "txtFormula";
      this.txtFormula.ObjectName = null;
      this.txtFormula.Prompt = "&Enter your custom query:";
      this.txtFormula.ShowColumnButton = false;
      this.txtFormula.ShowPromptArea = false;
      this.txtFormula.ShowStepButton = false;
      this.txtFormula.Size = new System.Drawing.Size(527, 99);
      this.txtFormula.SQL = "";
      this.txtFormula.SQLFont = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txtFormula.TabIndex = 3;
      this.txtFormula.TextBoxEnabled = true;
      // 
      // btnSelectStep
      // 
      this.btnSelectStep.AutoSize = true;
      this.btnSelectStep.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btnSelectStep.Location = new System.Drawing.Point(301, 3);
      this.btnSelectStep.Margin = new System.Windows.Forms.Padding(3, 3, 0, 1);
      this.btnSelectStep.Name = "btnSelectStep";
      this.btnSelectStep.Size = new System.Drawing.Size(99, 25);
      this.btnSelectStep.TabIndex = 1;
      this.btnSelectStep.Text = "&Insert Step";
      this.btnSelectStep.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnSelectStep.UseVisualStyleBackColor = true;
      this.btnSelectStep.Click += new System.EventHandler(this.btnSelectStep_Click);
      // 
      // btnSelectOperator
      // 
      this.btnSelectOperator.AutoSize = true;
      this.btnSelectOperator.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btnSelectOperator.Location = new System.Drawing.Point(403, 3);
      this.btnSelectOperator.Margin = new System.Windows.Forms.Padding(3, 3, 0, 1);
      this.btnSelectOperator.Name = "btnSelectOperator";
      this.btnSelectOperator.Size = new System.Drawing.Size(124, 25);
      this.btnSelectOperator.TabIndex = 2;
      this.btnSelectOperator.Text = "Insert &Operator";
      this.btnSelectOperator.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnSelectOperator.UseVisualStyleBackColor = true;
      this.btnSelectOperator.Click += new System.EventHandler(this.btnSelectOperator_Click);
      // 
      // frmIfConfigure
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(541, 344);
      this.ControlBox = false;
      this.Controls.Add(this.pnlAdvanced);
      this.Controls.Add(this.pnlSimple);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Controls.Add(this.chkCreateEndIf);
      this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.MinimumSize = new System.Drawing.Size(557, 360);
      this.Name = "frmIfConfigure";
      this.Padding = new System.Windows.Forms.Padding(7);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Branch If";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmIfConfigure_FormClosed);
      this.pnlSimple.ResumeLayout(false);
      this.pnlSimple.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.pnlAdvanced.ResumeLayout(false);
      this.pnlAdvanced.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
