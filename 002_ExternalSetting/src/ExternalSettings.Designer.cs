namespace ExternalSetting
{
    partial class ExternalSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalSettings));
            tableLayout = new TableLayoutPanel();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            label6 = new Label();
            label7 = new Label();
            label8 = new Label();
            label9 = new Label();
            label10 = new Label();
            label11 = new Label();
            shutdownPath = new TextBox();
            connectionErrorPath = new TextBox();
            temperaturePath = new TextBox();
            batteryLowPath = new TextBox();
            powerFailurePath = new TextBox();
            overloadPath = new TextBox();
            batteryWeakPath = new TextBox();
            outputStepPath = new TextBox();
            powerRecoveryPath = new TextBox();
            browseShutdown = new Button();
            browseConnectionError = new Button();
            browseTemperature = new Button();
            browseBatteryLow = new Button();
            browsePowerFailure = new Button();
            browseOverload = new Button();
            browseBatteryWeak = new Button();
            browseOutputStep = new Button();
            browsePowerRecovery = new Button();
            label12 = new Label();
            scriptTimeout = new NumericUpDown();
            applyBtn = new Button();
            tableLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)scriptTimeout).BeginInit();
            SuspendLayout();
            // 
            // tableLayout
            // 
            resources.ApplyResources(tableLayout, "tableLayout");
            tableLayout.Controls.Add(label1, 0, 0);
            tableLayout.Controls.Add(label2, 0, 1);
            tableLayout.Controls.Add(label3, 0, 2);
            tableLayout.Controls.Add(label4, 0, 3);
            tableLayout.Controls.Add(label5, 0, 4);
            tableLayout.Controls.Add(label6, 0, 5);
            tableLayout.Controls.Add(label7, 0, 6);
            tableLayout.Controls.Add(label8, 0, 7);
            tableLayout.Controls.Add(label9, 0, 8);
            tableLayout.Controls.Add(label10, 0, 9);
            tableLayout.Controls.Add(label11, 1, 0);
            tableLayout.Controls.Add(shutdownPath, 1, 1);
            tableLayout.Controls.Add(connectionErrorPath, 1, 2);
            tableLayout.Controls.Add(temperaturePath, 1, 3);
            tableLayout.Controls.Add(batteryLowPath, 1, 4);
            tableLayout.Controls.Add(powerFailurePath, 1, 5);
            tableLayout.Controls.Add(overloadPath, 1, 6);
            tableLayout.Controls.Add(batteryWeakPath, 1, 7);
            tableLayout.Controls.Add(outputStepPath, 1, 8);
            tableLayout.Controls.Add(powerRecoveryPath, 1, 9);
            tableLayout.Controls.Add(browseShutdown, 2, 1);
            tableLayout.Controls.Add(browseConnectionError, 2, 2);
            tableLayout.Controls.Add(browseTemperature, 2, 3);
            tableLayout.Controls.Add(browseBatteryLow, 2, 4);
            tableLayout.Controls.Add(browsePowerFailure, 2, 5);
            tableLayout.Controls.Add(browseOverload, 2, 6);
            tableLayout.Controls.Add(browseBatteryWeak, 2, 7);
            tableLayout.Controls.Add(browseOutputStep, 2, 8);
            tableLayout.Controls.Add(browsePowerRecovery, 2, 9);
            tableLayout.Controls.Add(label12, 3, 0);
            tableLayout.Controls.Add(scriptTimeout, 3, 1);
            tableLayout.Name = "tableLayout";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // shutdownPath
            // 
            resources.ApplyResources(shutdownPath, "shutdownPath");
            shutdownPath.Name = "shutdownPath";
            // 
            // connectionErrorPath
            // 
            resources.ApplyResources(connectionErrorPath, "connectionErrorPath");
            connectionErrorPath.Name = "connectionErrorPath";
            // 
            // temperaturePath
            // 
            resources.ApplyResources(temperaturePath, "temperaturePath");
            temperaturePath.Name = "temperaturePath";
            // 
            // batteryLowPath
            // 
            resources.ApplyResources(batteryLowPath, "batteryLowPath");
            batteryLowPath.Name = "batteryLowPath";
            // 
            // powerFailurePath
            // 
            resources.ApplyResources(powerFailurePath, "powerFailurePath");
            powerFailurePath.Name = "powerFailurePath";
            // 
            // overloadPath
            // 
            resources.ApplyResources(overloadPath, "overloadPath");
            overloadPath.Name = "overloadPath";
            // 
            // batteryWeakPath
            // 
            resources.ApplyResources(batteryWeakPath, "batteryWeakPath");
            batteryWeakPath.Name = "batteryWeakPath";
            // 
            // outputStepPath
            // 
            resources.ApplyResources(outputStepPath, "outputStepPath");
            outputStepPath.Name = "outputStepPath";
            // 
            // powerRecoveryPath
            // 
            resources.ApplyResources(powerRecoveryPath, "powerRecoveryPath");
            powerRecoveryPath.Name = "powerRecoveryPath";
            // 
            // browseShutdown
            // 
            resources.ApplyResources(browseShutdown, "browseShutdown");
            browseShutdown.Name = "browseShutdown";
            browseShutdown.UseVisualStyleBackColor = true;
            browseShutdown.Click += browseShutdown_Click;
            // 
            // browseConnectionError
            // 
            resources.ApplyResources(browseConnectionError, "browseConnectionError");
            browseConnectionError.Name = "browseConnectionError";
            browseConnectionError.UseVisualStyleBackColor = true;
            browseConnectionError.Click += browseConnectionError_Click;
            // 
            // browseTemperature
            // 
            resources.ApplyResources(browseTemperature, "browseTemperature");
            browseTemperature.Name = "browseTemperature";
            browseTemperature.UseVisualStyleBackColor = true;
            browseTemperature.Click += browseTemperature_Click;
            // 
            // browseBatteryLow
            // 
            resources.ApplyResources(browseBatteryLow, "browseBatteryLow");
            browseBatteryLow.Name = "browseBatteryLow";
            browseBatteryLow.UseVisualStyleBackColor = true;
            browseBatteryLow.Click += browseBatteryLow_Click;
            // 
            // browsePowerFailure
            // 
            resources.ApplyResources(browsePowerFailure, "browsePowerFailure");
            browsePowerFailure.Name = "browsePowerFailure";
            browsePowerFailure.UseVisualStyleBackColor = true;
            browsePowerFailure.Click += browsePowerFailure_Click;
            // 
            // browseOverload
            // 
            resources.ApplyResources(browseOverload, "browseOverload");
            browseOverload.Name = "browseOverload";
            browseOverload.UseVisualStyleBackColor = true;
            browseOverload.Click += browseOverload_Click;
            // 
            // browseBatteryWeak
            // 
            resources.ApplyResources(browseBatteryWeak, "browseBatteryWeak");
            browseBatteryWeak.Name = "browseBatteryWeak";
            browseBatteryWeak.UseVisualStyleBackColor = true;
            browseBatteryWeak.Click += browseBatteryWeak_Click;
            // 
            // browseOutputStep
            // 
            resources.ApplyResources(browseOutputStep, "browseOutputStep");
            browseOutputStep.Name = "browseOutputStep";
            browseOutputStep.UseVisualStyleBackColor = true;
            browseOutputStep.Click += browseOutputStep_Click;
            // 
            // browsePowerRecovery
            // 
            resources.ApplyResources(browsePowerRecovery, "browsePowerRecovery");
            browsePowerRecovery.Name = "browsePowerRecovery";
            browsePowerRecovery.UseVisualStyleBackColor = true;
            browsePowerRecovery.Click += browsePowerRecovery_Click;
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // scriptTimeout
            // 
            resources.ApplyResources(scriptTimeout, "scriptTimeout");
            scriptTimeout.Maximum = new decimal(new int[] { 7200, 0, 0, 0 });
            scriptTimeout.Name = "scriptTimeout";
            scriptTimeout.Value = new decimal(new int[] { 60, 0, 0, 0 });
            // 
            // applyBtn
            // 
            resources.ApplyResources(applyBtn, "applyBtn");
            applyBtn.Name = "applyBtn";
            applyBtn.UseVisualStyleBackColor = true;
            applyBtn.Click += applyBtn_Click;
            // 
            // ExternalSettings
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(applyBtn);
            Controls.Add(tableLayout);
            MaximizeBox = false;
            Name = "ExternalSettings";
            ShowIcon = false;
            tableLayout.ResumeLayout(false);
            tableLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)scriptTimeout).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayout;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private TextBox shutdownPath;
        private TextBox connectionErrorPath;
        private TextBox temperaturePath;
        private TextBox batteryLowPath;
        private TextBox powerFailurePath;
        private TextBox overloadPath;
        private TextBox batteryWeakPath;
        private TextBox outputStepPath;
        private TextBox powerRecoveryPath;
        private Button browseShutdown;
        private Button browseConnectionError;
        private Button browseTemperature;
        private Button browseBatteryLow;
        private Button browsePowerFailure;
        private Button browseOverload;
        private Button browseBatteryWeak;
        private Button browseOutputStep;
        private Button browsePowerRecovery;
        private Label label12;
        private Button applyBtn;
        private NumericUpDown scriptTimeout;
    }
}
