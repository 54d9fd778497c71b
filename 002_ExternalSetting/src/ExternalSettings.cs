/*
 * Loads each event's external program path and the Shutdown timeout from a local HTTP service,
 * lets the user edit them in the form, and posts them back. The constructor builds the controls,
 * then getExternalSetting reads the service's base URL from appsettings.json, fetches the current
 * list and fills the matching rows. The browse buttons fill a row's path from a file dialog. Apply
 * sends only the non-blank rows and reports the service's answer. The static client and localUrl
 * are shared by loading and applying, so applying depends on loading having set localUrl first.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Net.Http.Json;
using System.Text.Json;

namespace ExternalSetting
{
    public partial class ExternalSettings : Form
    {
        //HTTP
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Set by getExternalSetting from appsettings.json and reused by applyBtn_Click as the base
        /// of its POST address.
        /// </summary>
        private static string? localUrl = null;

        /// <summary>
        /// Runs synchronously, waiting on each task's Result, so the form is filled before the
        /// constructor goes on.
        /// </summary>
        private void getExternalSetting()
        {
            try
            {
                var json = File.ReadAllText("appsettings.json");
                // Uses default options, so the JSON names must match Kestrel, Endpoints, Http and
                // Url exactly in case.
                var o = JsonSerializer.Deserialize<AppSettingsString>(json);
                if (o == null)
                {
                    return;
                }
                localUrl = o.Kestrel.Endpoints.Http.Url;
                // The request path is appended to the configured Url, so a Url of U is fetched as
                // U followed by /ExternalSetting/ExternalSettingData.
                using var response = client.GetAsync(localUrl + "/ExternalSetting/ExternalSettingData").Result;
                response.EnsureSuccessStatusCode();
                // ReadFromJsonAsync uses web defaults, so property names match without regard to
                // case, and Event arrives as its number and maps to a Word value.
                var data = response.Content.ReadFromJsonAsync<List<ExternalSettingData>>().Result;
                if (data != null)
                {
                    foreach (var item in data)
                    {
                        // Numbers with no case here are skipped, and a repeated event overwrites
                        // the text set by the earlier entry.
                        switch (item.Event)
                        {
                            case ExternalSettingData.Word.Shutdown:
                                shutdownPath.Text = item.ProgramPath;
                                // Only the Shutdown entry carries a timeout; a value outside 0 to
                                // 7200 makes the Value setter throw, and the catch below then
                                // stops filling the remaining rows.
                                scriptTimeout.Value = Convert.ToDecimal(item.Timeout);
                                break;
                            case ExternalSettingData.Word.ConnectionError:
                                connectionErrorPath.Text = item.ProgramPath;
                                break;
                            case ExternalSettingData.Word.OverTemperature:
                                temperaturePath.Text = item.ProgramPath;
                                break;
                            case ExternalSettingData.Word.BatteryLow:
                                batteryLowPath.Text = item.ProgramPath;
                                break;
                            case ExternalSettingData.Word.PowerFailure:
                                powerFailurePath.Text = item.ProgramPath;
                                break;
                            case ExternalSettingData.Word.OverloadTimeout:
                                overloadPath.Text = item.ProgramPath;
                                break;
                            case ExternalSettingData.Word.BatteryReplaceWarning:
                                batteryWeakPath.Text = item.ProgramPath;
                                break;
                            case ExternalSettingData.Word.OutputStepCondition:
                                outputStepPath.Text = item.ProgramPath;
                                break;
                            case ExternalSettingData.Word.PowerRecovery:
                                powerRecoveryPath.Text = item.ProgramPath;
                                break;

                        }
                    }
                }
            }
            catch (HttpRequestException)
            {

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// InitializeComponent must run first because getExternalSetting writes into the controls
        /// it creates.
        /// </summary>
        public ExternalSettings()
        {
            InitializeComponent();
            getExternalSetting();
            // The spinner's Controls include its inner editing TextBox; the handlers are attached
            // to the first one found.
            foreach (var c in scriptTimeout.Controls)
            {
                if (c is TextBox tb)
                {
                    tb.KeyPress += (s, e) =>
                    {
                        // Digits and control keys such as Backspace pass, so a minus sign or
                        // decimal point cannot be typed.
                        if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                        {
                            e.Handled = true; // 入力しない
                        }
                    };
                    tb.TextChanged += (s, e) =>
                    {
                        // Clamps pasted or typed text to the spinner's range, e.g. "9000" becomes
                        // "7200" and "-5" becomes "0"; text that doesn't parse is left alone.
                        if (s is Control textbox && decimal.TryParse(textbox.Text, out decimal num))
                        {
                            if (num > 7200)
                            {
                                textbox.Text = "7200";
                            }
                            else if (num < 0)
                            {
                                textbox.Text = "0";
                            }
                        }
                    };
                    // Ends the constructor once the inner text box has been hooked.
                    return;
                }
            }

        }

        /// <summary>
        /// Writes the chosen file into the given box only when the user confirms; cancelling keeps
        /// the old text. RestoreDirectory puts the process's current directory back after the
        /// dialog closes.
        /// </summary>
        private void openDialogFindPath(TextBox pathText)
        {
            using var openFileDialog = new OpenFileDialog();
            // 作業フォルダを復元
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                pathText.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Each browse handler passes its own row's text box to the shared dialog helper.
        /// </summary>
        private void browseShutdown_Click(object sender, EventArgs e)
        {
            openDialogFindPath(shutdownPath);
        }

        private void browseConnectionError_Click(object sender, EventArgs e)
        {
            openDialogFindPath(connectionErrorPath);
        }

        private void browseTemperature_Click(object sender, EventArgs e)
        {
            openDialogFindPath(temperaturePath);
        }

        private void browseBatteryLow_Click(object sender, EventArgs e)
        {
            openDialogFindPath(batteryLowPath);
        }

        private void browsePowerFailure_Click(object sender, EventArgs e)
        {
            openDialogFindPath(powerFailurePath);
        }

        private void browseOverload_Click(object sender, EventArgs e)
        {
            openDialogFindPath(overloadPath);
        }

        private void browseBatteryWeak_Click(object sender, EventArgs e)
        {
            openDialogFindPath(batteryWeakPath);
        }

        private void browseOutputStep_Click(object sender, EventArgs e)
        {
            openDialogFindPath(outputStepPath);
        }

        private void browsePowerRecovery_Click(object sender, EventArgs e)
        {
            openDialogFindPath(powerRecoveryPath);
        }

        /// <summary>
        /// Disabled while the request runs and re-enabled after the result is shown, whichever way
        /// the request ends.
        /// </summary>
        private void applyBtn_Click(object sender, EventArgs e)
        {
            applyBtn.Enabled = false;
            // Only rows whose path isn't blank or whitespace are sent, so clearing a box leaves
            // that event out of the request.
            List<ExternalSettingData> list = new List<ExternalSettingData>();

            if (!string.IsNullOrWhiteSpace(shutdownPath.Text))
            {
                // Reads the control's value, which stays a number within its range whatever
                // text was typed.
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.Shutdown,
                    ProgramPath = shutdownPath.Text,
                    Timeout = (int)scriptTimeout.Value
                });
            }

            // Every event but Shutdown is sent with Timeout -1.
            if (!string.IsNullOrWhiteSpace(connectionErrorPath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.ConnectionError,
                    ProgramPath = connectionErrorPath.Text,
                    Timeout = -1
                });
            }

            if (!string.IsNullOrWhiteSpace(temperaturePath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.OverTemperature,
                    ProgramPath = temperaturePath.Text,
                    Timeout = -1
                });
            }

            if (!string.IsNullOrWhiteSpace(batteryLowPath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.BatteryLow,
                    ProgramPath = batteryLowPath.Text,
                    Timeout = -1
                });
            }

            if (!string.IsNullOrWhiteSpace(powerFailurePath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.PowerFailure,
                    ProgramPath = powerFailurePath.Text,
                    Timeout = -1
                });
            }

            if (!string.IsNullOrWhiteSpace(overloadPath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.OverloadTimeout,
                    ProgramPath = overloadPath.Text,
                    Timeout = -1
                });
            }

            if (!string.IsNullOrWhiteSpace(batteryWeakPath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.BatteryReplaceWarning,
                    ProgramPath = batteryWeakPath.Text,
                    Timeout = -1
                });
            }

            if (!string.IsNullOrWhiteSpace(outputStepPath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.OutputStepCondition,
                    ProgramPath = outputStepPath.Text,
                    Timeout = -1
                });
            }

            if (!string.IsNullOrWhiteSpace(powerRecoveryPath.Text))
            {
                list.Add(new ExternalSettingData
                {
                    Event = ExternalSettingData.Word.PowerRecovery,
                    ProgramPath = powerRecoveryPath.Text,
                    Timeout = -1
                });
            }

            try
            {
                // Default serializer options write PascalCase names and Event as its number, e.g.
                // PowerFailure as 20003.
                var content = new StringContent(JsonSerializer.Serialize(list), Encoding.UTF8, "application/json");
                // Posts to the same base URL read while loading, followed by
                // /ExternalSetting/ModifySetting.
                using var response = client.PostAsync(localUrl + "/ExternalSetting/ModifySetting", content).Result;
                response.EnsureSuccessStatusCode();
                // CommonWebResult's lowercase property names must match the reply exactly, since
                // default options match case-sensitively.
                var data = JsonSerializer.Deserialize<CommonWebResult>(response.Content.ReadAsStringAsync().Result);
                // A reply body of JSON null gives null here, and then no message is shown.
                if (data != null)
                {
                    // A result of 0 is reported as applied; any other value as failed.
                    if (data.result == 0)
                    {
                        MessageBox.Show(this, Properties.Resources.applied, "ExternalSetting", MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show(this, Properties.Resources.failed, "ExternalSetting", MessageBoxButtons.OK);
                    }
                }
            }
            catch
            {
                // Any exception, such as a network error, a non-success status or unreadable JSON,
                // shows the failed message.
                MessageBox.Show(this, Properties.Resources.failed, "ExternalSetting", MessageBoxButtons.OK);
            }
            applyBtn.Enabled = true;
        }
    }
}
