/*
 * Shared console helpers for a menu-driven client: masked and length-limited text entry, numeric,
 * date and time entry with range checks, path entry with Tab completion, and HTTP helpers that
 * save downloads or ask for a login again after a 401. Most prompts print an "Esc to cancel" hint
 * two rows below the cursor, move back up to type, and erase the hint when they finish. They
 * return an empty string to mean the user cancelled. While waiting they check for a key once per
 * second, so cancelling MenuManager.MainMenuSource interrupts them with an exception. Date
 * routines chain year, then month, then day, and each earlier answer narrows the range of the
 * next. The web helpers all go through Program.client and UserManager.RequestLogin; the
 * synchronous ones return null to tell the caller to go back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Security.Cryptography;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;

namespace PAS_console;

/// <summary>
/// Static holder for shared settings and helpers; g_localizer must be assigned before any prompt
/// runs, because every label and message is looked up through it.
/// </summary>
static class CommonDefine
{
    public static string UrlOfPA {get ; set;}
    /// <summary>
    /// Localizer read with keys from Localization.LocalizationDefine[Word], so every Word value a
    /// method uses needs an entry in that table.
    /// </summary>
    public static IStringLocalizer g_localizer;
    /// <summary>
    /// Extensions that LookForFileName keeps at the end when it numbers a duplicate, so "log.zip"
    /// becomes "log (1).zip" instead of "log.zip (1)".
    /// </summary>
    private static readonly List<string> WellKnownExtend = [".zip", ".conf"];
    public static int maxLength64 = 64;
    public static int maxLength256 = 256;

    public static bool CheckPasswordLimit(string value)
    {
        // Needs at least one lowercase letter, one uppercase letter, one digit and one character
        // that is not a letter or digit (\W, or an underscore), with a total length of 8 to 32.
        // "Abcdef1!" passes; "Abcdefg1" fails because it has no symbol.
        Regex checkPattern = new("^(?=.*[a-z])(?=.*[A-Z])(?=.*([\\W]|_))(?=.*[0-9]).{8,32}$");
        if(checkPattern.IsMatch(value))
            return true;
        return false;
    }

    /// <summary>
    /// Reads a masked line until Enter and echoes one '*' per kept key. Unlike CommonInput, it has
    /// no length cap, no Esc cancel and no check of the menu cancellation token, and it returns an
    /// empty string only if Enter is pressed first.
    /// </summary>
    public static string HideCharacter()
    {
        string value = string.Empty;

        while(true)
        {
            var key = Console.ReadKey(true);
            if (key.Key == ConsoleKey.Backspace)
            {
                if (value.Length > 0)
                {
                    // When a row of stars has wrapped, the cursor sits at column 0, and "\b"
                    // cannot go back past it; so it jumps to the last column of the row above
                    // before erasing.
                    if (Console.CursorLeft == 0)
                    {
                        Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop - 1);
                    }
                    Console.Write("\b \b");
                    value = value[0..^1];
                }
            }
            else if (key.Key == ConsoleKey.Enter)
            {
                Console.Write(Environment.NewLine);
                break;
            }
            else
            {
                // Keys such as arrows report an ASCII control KeyChar ('\0') and are dropped here;
                // only ASCII control characters are filtered, and anything else is masked and
                // appended.
                if (char.IsControl(key.KeyChar) && char.IsAscii(key.KeyChar))
                {
                    // Throw away control characters such as [enter], [delete], [backspace], etc.
                    continue;
                }
                Console.Write("*");
                value += key.KeyChar.ToString();
            }
        }
        return value;
    }

    /// <summary>
    /// Prints "label(min~max): ", then the current value left-aligned in a field as wide as max has
    /// digits, then the optional unit. It puts the cursor back inside that field and hands over to
    /// InputNumber. Only widths of 1 to 6 digits get a padded field; larger maxima print the label
    /// with no field.
    /// </summary>
    public static string EnterNumberWithText(int min, int max, Word name, string value, Word? unit = null)
    {
        // Minus the number of decimal digits in max. Example: max 23 gives Log10 = 1.36, truncated
        // to 1, plus 1 is 2, so the offset is -2; max 9 gives -1 and max 2124 gives -4.
        int offset = 0 - ((int)Math.Log10(Convert.ToInt32(max)) + 1);
        string text = g_localizer[Localization.LocalizationDefine[name]];
        switch(offset)
        {
            case -1:
                Console.Write(text + "(" + min.ToString() + "~" + max.ToString() + $"): {value , -1}");
                break;
            case -2:
                Console.Write(text + "(" + min.ToString() + "~" + max.ToString() + $"): {value , -2}");
                break;
            case -3:
                Console.Write(text + "(" + min.ToString() + "~" + max.ToString() + $"): {value , -3}");
                break;
            case -4:
                Console.Write(text + "(" + min.ToString() + "~" + max.ToString() + $"): {value , -4}");
                break;
            case -5:
                Console.Write(text + "(" + min.ToString() + "~" + max.ToString() + $"): {value , -5}");
                break;
            case -6:
                Console.Write(text + "(" + min.ToString() + "~" + max.ToString() + $"): {value , -6}");
                break;
            default:
                Console.Write(text + "(" + min.ToString() + "~" + max.ToString() + "): ");
                break;
        }
        // Worked out before the unit is written, while the cursor is still just past the padded
        // field. With offset -2 and an empty value, it lands on the first column of the two-column
        // field.
        int showMarkPos = Console.CursorLeft + offset + value.Length;
        if (unit.HasValue)
        {
            Console.Write(g_localizer[Localization.LocalizationDefine[unit.Value]]);
        }
        // Moves back over the unit text, so the digits the user types fill the padded field in
        // front of it.
        Console.SetCursorPosition(showMarkPos, Console.CursorTop);
        return InputNumber(min, max, value);
    }

    /// <summary>
    /// Reads a whole number between min and max, typed as digits only, and returns it as text
    /// without padding. defaultNum is used as the starting text but is not printed here;
    /// EnterNumberWithText prints it first.
    /// </summary>
    public static string InputNumber(int min, int max, string defaultNum = null)
    {
        string num = defaultNum ?? string.Empty;
        string escCancel = g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]];
        ConsoleKey? key = null;
        int originalCursorLeft = Console.CursorLeft;
        // Writes two line breaks, the hint and a final line break, which moves the cursor down
        // three rows. Moving back up three rows to the original column leaves the hint two rows
        // below the input line.
        Console.WriteLine(Environment.NewLine + Environment.NewLine + escCancel);
        Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
        do
        {
            // Waits up to one second for a key so that the menu's cancellation token is checked
            // between keys. ThrowIfCancellationRequested throws OperationCanceledException, so the
            // return after it is never reached.
            if (!SpinWait.SpinUntil(() => Console.KeyAvailable, 1000))
            {
                if (MenuManager.MainMenuSource.Token.IsCancellationRequested)
                {
                    MenuManager.MainMenuSource.Token.ThrowIfCancellationRequested();
                    return string.Empty;
                }
                continue;
            }
            var entry = Console.ReadKey(true);
            key = entry.Key;
            if (key == ConsoleKey.Backspace)
            {
                if (num.Length > 0)
                {
                    Console.Write("\b \b");
                    num = num[0..^1];
                }
            }
            else if (entry.KeyChar >= '0' && entry.KeyChar <= '9')
            {
                // Once the first digit is '0', no more digits are taken, so "0" can be entered but
                // "05" cannot; callers add leading zeros afterwards with PadLeft.
                if (string.IsNullOrEmpty(num) || (num[0] != '0'))
                {
                    string temp = num + entry.KeyChar.ToString();

                    // A digit that would push the number above max is ignored: with max 23, typing
                    // '2' then '4' leaves "2". Text too long for an int makes Convert throw
                    // OverflowException, and that key is skipped the same way.
                    try
                    {
                        if (Convert.ToInt32(temp) > max)
                        {
                            continue;
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    Console.Write(entry.KeyChar);
                    num = temp;
                }
            }
            else if (entry.Key == ConsoleKey.Escape)
            {
                // Esc moves the cursor below the hint row before returning empty, so the caller's
                // next output does not overwrite the hint.
                Console.SetCursorPosition(0, Console.CursorTop + 3);
                Console.WriteLine();
                return string.Empty;
            }
        }while (key != ConsoleKey.Enter || string.IsNullOrEmpty(num) || (Convert.ToInt32(num) < min));
        // Goes to the last column of the hint row and backspaces across the whole width, which
        // erases the hint and leaves the cursor at column 0 of that row.
        Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 2);
        for(int i = 0; i < Console.WindowWidth; i++)
        {
            Console.Write("\b \b");
        }
        return num;
    }

    /// <summary>
    /// Asks for a past or current date and returns "yyyy-MM-dd", or an empty string as soon as any
    /// part is cancelled. The year is capped at the current year, the month at the current month in
    /// that year, and the day at today in that month, so a future date cannot be entered.
    /// </summary>
    public static string InputDate()
    {
        Console.Write(g_localizer[Localization.LocalizationDefine[Word.Year]] + g_localizer[Localization.LocalizationDefine[Word.Colon]]);
        string year = InputYear();
        if (string.IsNullOrEmpty(year))
            return string.Empty;
        Console.Write(g_localizer[Localization.LocalizationDefine[Word.month]] + g_localizer[Localization.LocalizationDefine[Word.Colon]]);
        string month = InputMonth(Convert.ToInt32(year));
        if (string.IsNullOrEmpty(month))
            return string.Empty;
        Console.Write(g_localizer[Localization.LocalizationDefine[Word.day]] + g_localizer[Localization.LocalizationDefine[Word.Colon]]);
        string day = InputDay(Convert.ToInt32(year), Convert.ToInt32(month));
        if (string.IsNullOrEmpty(day))
            return string.Empty;
        return year + "-" + month + "-" + day;
    }

    public static string InputYear()
    {
        // Accepts 1 up to the current year and pads to four digits, so "999" becomes "0999".
        string year = InputNumber(1, DateTime.Now.Year);
        if (!string.IsNullOrEmpty(year))
        {
            year = year.PadLeft(4, '0');
            // InputNumber leaves the cursor two rows below the input line; moving up one row puts
            // the next prompt directly under this one.
            Console.SetCursorPosition(0, Console.CursorTop - 1);
        }
        return year;
    }

    /// <summary>
    /// Months run from 1 to 12, except in the current year, where the highest is the current month.
    /// </summary>
    public static string InputMonth(int year)
    {
        int maxMonth = 12;
        if (year == DateTime.Now.Year)
        {
            maxMonth = DateTime.Now.Month;
        }

        string month = InputNumber(1, maxMonth);
        if (!string.IsNullOrEmpty(month))
        {
            month = month.PadLeft(2, '0');
            Console.SetCursorPosition(0, Console.CursorTop - 1);
        }
        return month;
    }

    public static string InputDay(int year, int month)
    {
        int maxDay;
        // In the current year and month, the highest day is today. Otherwise it is the length of
        // the month, with February at 29 in leap years and 28 in others. Example: month 4 gives
        // 30, month 8 gives 31.
        if (year == DateTime.Now.Year && month == DateTime.Now.Month)
        {
            maxDay = DateTime.Now.Day;
        }
        else
        {
            switch (month)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    maxDay = 31;
                    break;
                default:
                    if (month == 2)
                    {
                        if (DateTime.IsLeapYear(year))
                        {
                            maxDay = 29;
                        }
                        else
                        {
                            maxDay = 28;
                        }
                    }
                    else
                    {
                        maxDay = 30;
                    }
                    break;
            }
        }
        // Unlike the year and month, the day does not move the cursor back up, because it is the
        // last field and leaves room under the date.
        string day = InputNumber(1, maxDay);
        if (!string.IsNullOrEmpty(day))
        {
            day = day.PadLeft(2, '0');
        }
        return day;
    }

    /// <summary>
    /// Reads an hour from 0 to 23 and a minute from 0 to 59 through EnterNumberWithText and returns
    /// "HH:mm", or an empty string when either part is cancelled.
    /// </summary>
    public static string InputTime()
    {
        string hour = InputHour();
        if (string.IsNullOrEmpty(hour))
            return string.Empty;
        string minute = InputMinute();
        if (string.IsNullOrEmpty(minute))
            return string.Empty;
        return hour + ":" + minute;
    }
    
    public static string InputHour()
    {
        // Max 23 gives a two-column field; a single digit such as "7" is padded to "07".
        string hour = EnterNumberWithText(0, 23, Word.h, string.Empty);
        if (!string.IsNullOrEmpty(hour))
        {
            hour = hour.PadLeft(2, '0');
            Console.SetCursorPosition(0, Console.CursorTop - 1);
        }
        return hour;
    }

    public static string InputMinute()
    {
        string minute = EnterNumberWithText(0, 59, Word.m, string.Empty);
        if (!string.IsNullOrEmpty(minute))
        {
            minute = minute.PadLeft(2, '0');
        }
        return minute;
    }

    /// <summary>
    /// Asks for a current or future date, the opposite of InputDate. Here each part's label and
    /// range come from EnterNumberWithText, so nothing is written before each call.
    /// </summary>
    public static string InputScheduleDate()
    {
        string year = InputScheduleYear();
        if (string.IsNullOrEmpty(year))
            return string.Empty;
        string month = InputScheduleMonth(Convert.ToInt32(year));
        if (string.IsNullOrEmpty(month))
            return string.Empty;
        string day = InputScheduleDay(Convert.ToInt32(year), Convert.ToInt32(month));
        if (string.IsNullOrEmpty(day))
            return string.Empty;
        return year + "-" + month + "-" + day;
    }

    public static string InputScheduleYear()
    {
        // The year runs from the current year to 100 years ahead; both ends have four digits, so
        // the field is four columns wide.
        string year = EnterNumberWithText(DateTime.Now.Year, DateTime.Now.Year + 100, Word.Year, string.Empty);
        if (!string.IsNullOrEmpty(year))
        {
            year = year.PadLeft(4, '0');
            Console.SetCursorPosition(0, Console.CursorTop - 1);
        }
        return year;
    }

    public static string InputScheduleMonth(int year)
    {
        int minMonth = 1;
        // In the current year, months before the current month are rejected by InputNumber's min
        // check when Enter is pressed.
        if (year == DateTime.Now.Year)
        {
            minMonth = DateTime.Now.Month;
        }

        string month = EnterNumberWithText(minMonth, 12, Word.month, string.Empty);
        if (!string.IsNullOrEmpty(month))
        {
            month = month.PadLeft(2, '0');
            Console.SetCursorPosition(0, Console.CursorTop - 1);
        }
        return month;
    }

    public static string InputScheduleDay(int year, int month)
    {
        int minDay = 1;
        int maxDay;
        // For the current month the range starts at today and ends at DaysInMonth; later months
        // use the same month-length table as InputDay, starting at 1.
        if (year == DateTime.Now.Year && month == DateTime.Now.Month)
        {
            minDay = DateTime.Now.Day;
            maxDay = DateTime.DaysInMonth(year, month);
        }
        else
        {
            switch (month)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    maxDay = 31;
                    break;
                default:
                    if (month == 2)
                    {
                        if (DateTime.IsLeapYear(year))
                        {
                            maxDay = 29;
                        }
                        else
                        {
                            maxDay = 28;
                        }
                    }
                    else
                    {
                        maxDay = 30;
                    }
                    break;
            }
        }
        string day = EnterNumberWithText(minDay, maxDay, Word.day, string.Empty);
        if (!string.IsNullOrEmpty(day))
        {
            day = day.PadLeft(2, '0');
        }
        return day;
    }

    /// <summary>
    /// Reads a JSON reply with result, message and type, prints the message and waits for a key. It
    /// returns true only when result equals successRet. If successWait is set and the result is a
    /// success, it sleeps first. A body of JSON null prints the unexpected-error text; malformed
    /// JSON prints the parser's message. Both return false.
    /// </summary>
    public static bool CheckCommonWebResult(string response, bool successWait = false, int successWaitMilliSec = 0, int successRet = 0)
    {
        try
        {
            CommonWebResult commonWebResult = JsonSerializer.Deserialize<CommonWebResult>(response);
            if (commonWebResult != null)
            {
                // The pause happens only on success, before the message is shown.
                if (successWait && (successRet == commonWebResult.result))
                {
                    Thread.Sleep(successWaitMilliSec);
                }
                // Removes <b> and </b> tags and turns <br> into a comma, so HTML-formatted server
                // text fits on one console line.
                Console.WriteLine(commonWebResult.message.Replace("<b>", "").Replace("</b>", "").Replace("<br>", ","));
                EnterAnyKeyToContinue();
                return successRet == commonWebResult.result;
            }
            Console.WriteLine(g_localizer[Localization.LocalizationDefine[Word.UnexpectedError]]);
            EnterAnyKeyToContinue();
            return false;
        }
        catch(JsonException e)
        {
            Console.WriteLine(e.Message);
            EnterAnyKeyToContinue();
            return false;
        }
    }

    /// <summary>
    /// Shape of the reply parsed by CheckCommonWebResult. JsonSerializer matches property names
    /// case-sensitively by default, so these lowercase names match lowercase JSON keys.
    /// </summary>
    public class CommonWebResult
    {
        public int result {get; set;}
        public string message {get; set;}
        public string type {get; set;}
    }


    /// <summary>
    /// If the file already exists, it adds " (n)" before a known extension, or at the very end for
    /// other names, and counts up from 1 until no file has that name. Example: with "a.zip" and "a
    /// (1).zip" present, fileName becomes "a (2).zip"; "a.txt" would become "a.txt (1)".
    /// </summary>
    private static void LookForFileName(ref string fileName)
    {
        if (!File.Exists(fileName))
        {
            return;
        }

        int cnt = 1;
        string oldFileName = fileName;
        string wellKnownExtend = null;
        foreach (string extend in WellKnownExtend)
        {
            if(fileName.EndsWith(extend))
            {
                wellKnownExtend = extend;
                // Cuts at the last match, so only the trailing extension is split off and an
                // earlier ".zip" in the name stays.
                oldFileName = fileName[..fileName.LastIndexOf(extend)];
                break;
            }
        }

        string newFileName;

        do
        {
            // cnt is incremented after each try, so the first name tried always ends in " (1)".
            newFileName = oldFileName + " (" + cnt.ToString() + ")" + wellKnownExtend;
            cnt++;
        }
        while (File.Exists(newFileName));
        fileName = newFileName;
    }

    /// <summary>
    /// Takes the file name from the Content-Disposition header with its quotes trimmed. If the
    /// header or name is missing, empty, "." or "..", it returns defaultFileName.
    /// </summary>
    private static string ResponseFileName(HttpResponseMessage response, string defaultFileName)
    {
        // Path.GetFileName keeps only the last path segment, so a header name that contains
        // directories cannot place the file outside the chosen folder.
        string fileName = Path.GetFileName(response.Content.Headers.ContentDisposition?.FileName?.Trim('"'));
        if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
            return defaultFileName;
        return fileName;
    }

    /// <summary>
    /// Writes the bytes to a new file and returns true. A missing folder prints the localized path
    /// message; any other failure prints the exception text. Both wait for a key and return false.
    /// </summary>
    private static async Task<bool> saveFile(string filePath, byte[] datas)
    {
        try
        {
            // FileMode.CreateNew fails if the file exists, so a file created after
            // LookForFileName's check makes this fail instead of being overwritten.
            using (FileStream fileStream = new(filePath, FileMode.CreateNew, FileAccess.Write))
            {
                await fileStream.WriteAsync(datas);
                return true;
            }
        }
        catch(DirectoryNotFoundException)
        {
            Console.WriteLine(g_localizer[Localization.LocalizationDefine[Word.PathDoesNotExist]]);
            EnterAnyKeyToContinue();
            return false;
        }
        catch(Exception e)
        {
            Console.WriteLine(e.Message);
            EnterAnyKeyToContinue();
            return false;
        }
    }

    /// <summary>
    /// Downloads a log file into path. On 401 it asks for a login and retries once. A 400, on the
    /// first try or the retry, is shown as "there are no logs"; other HTTP errors are printed. All
    /// of these return false. Exceptions that are not HttpRequestException, such as a timeout,
    /// reach the caller.
    /// </summary>
    public static async Task<bool> CopyLogDownloadResult(string uri, string path, string defaultFileName)
    {
        HttpResponseMessage response;
        try
        {
            response = await Program.client.GetAsync(uri);
            response.EnsureSuccessStatusCode();
        }
        catch (HttpRequestException e)
        {
            if (e.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A declined or failed login returns false without printing anything here.
                if (await UserManager.RequestLogin() == 1)
                {
                    try
                    {
                        response = await Program.client.GetAsync(uri);
                        response.EnsureSuccessStatusCode();
                    }
                    catch (HttpRequestException eLogin)
                    {
                        if (eLogin.StatusCode == HttpStatusCode.BadRequest)
                        {
                            Console.WriteLine(g_localizer[Localization.LocalizationDefine[Word.ThereAreNotAnyLogs]]);
                            EnterAnyKeyToContinue();
                        }
                        else
                        {
                            Console.WriteLine(eLogin.Message);
                            EnterAnyKeyToContinue();
                        }
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (e.StatusCode == HttpStatusCode.BadRequest)
            {
                Console.WriteLine(g_localizer[Localization.LocalizationDefine[Word.ThereAreNotAnyLogs]]);
                EnterAnyKeyToContinue();
                return false;
            }
            else
            {
                Console.WriteLine(e.Message);
                EnterAnyKeyToContinue();
                return false;
            }
        }
        // The body is read fully into memory before the name is chosen and the file is written.
        byte[] datas = await response.Content.ReadAsByteArrayAsync();
        string fileName = ResponseFileName(response, defaultFileName);
        string filePath = Path.Combine(path, fileName);
        LookForFileName(ref filePath);
        return await saveFile(filePath, datas);
    }

    /// <summary>
    /// Same save path as CopyLogDownloadResult but with no error handling. Request failures and the
    /// exception from EnsureSuccessStatusCode for a non-success status reach the caller, which must
    /// handle login and errors.
    /// </summary>
    public static async Task<bool> CopyDownloadResult(string uri, string path, string defaultFileName)
    {

        HttpResponseMessage response = await Program.client.GetAsync(uri);
        response.EnsureSuccessStatusCode();

        byte[] datas = await response.Content.ReadAsByteArrayAsync();
        string fileName = ResponseFileName(response, defaultFileName);
        string filePath = Path.Combine(path, fileName);
        LookForFileName(ref filePath);
        return await saveFile(filePath, datas);
    }

    /// <summary>
    /// Encrypts value for the server with a public key given as DER SubjectPublicKeyInfo bytes,
    /// using OAEP with SHA-1. The plaintext is limited to key size in bytes minus 42, for example
    /// 214 bytes with a 2048-bit key; longer input makes Encrypt throw.
    /// </summary>
    public static byte[] encryptRSA(byte[] key, string value)
    {
        // Encodes the text with the console input encoding and then converts it to UTF-8, so the
        // server always receives UTF-8 bytes.
        byte[] data = Console.InputEncoding.GetBytes(value);
        byte[] data2 = Encoding.Convert(Console.InputEncoding, Encoding.UTF8, data);

        using (RSACryptoServiceProvider csp = new())
        {
            csp.ImportSubjectPublicKeyInfo(key, out var bytesRead);
            // OAEP padding is randomized, so encrypting the same value twice gives different
            // ciphertexts.
            return csp.Encrypt(data2, RSAEncryptionPadding.OaepSHA1);
        }
    }

    /// <summary>
    /// Reads one line of text of up to maxLength characters. It echoes either the characters or '*'
    /// when hide is set, starts from def if given, and only finishes on Enter with non-empty text.
    /// Esc cancels with an empty result only when showCancel is true.
    /// </summary>
    public static string CommonInput(bool hide, int maxLength, string def = null, bool showCancel = true)
    {
        string value = def ?? string.Empty;
        ConsoleKey? key = null;
        // One InputRecord per character, holding its start column and width in cells, so Backspace
        // erases a wide character's two columns and not just one.
        var recordStack  = new Stack<InputRecord>();
        int originalCursorLeft = Console.CursorLeft;
        if (showCancel)
        {
            Console.WriteLine(Environment.NewLine + Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
            Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
        }
        
        // Prints def before any key is read and records each character, so Backspace can delete
        // prefilled text just like typed text.
        for (int i = 0; i < value.Length; i++)
        {
            int startX = Console.CursorLeft;
            Console.Write(value[i]);
            int endX = Console.CursorLeft;
            recordStack.Push(new InputRecord{length = endX - startX, start = startX});

            // Wraps before the last three columns. With the hint shown, the old hint row (now one
            // below the new line) is erased and the hint is redrawn two rows below the new line.
            if (Console.CursorLeft >= Console.WindowWidth - 3)
            {
                Console.WriteLine();
                if (showCancel)
                {
                    originalCursorLeft = Console.CursorLeft;
                    Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 1);
                    for (int j = 0; j < Console.WindowWidth; j++)
                    {
                        Console.Write("\b \b");
                    }
                    Console.WriteLine(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                    Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
                }
            }
        }
       
        do
        {
            if (!SpinWait.SpinUntil(() => Console.KeyAvailable, 1000))
            {
                if (MenuManager.MainMenuSource.Token.IsCancellationRequested)
                {
                    MenuManager.MainMenuSource.Token.ThrowIfCancellationRequested();
                    return string.Empty;
                }
                continue;
            }
            var entry = Console.ReadKey(true);
            key = entry.Key;
            if (key == ConsoleKey.Backspace)
            {
                if (value.Length > 0)
                {
                    // The record is popped before the column test, so the stack stays in step with
                    // value whichever branch runs.
                    var record = recordStack.Pop();
                    // At column 0 the character to delete is on the row above. The hint is moved
                    // up one row to stay two below that row, and the cursor is placed just after
                    // the character's start column so a single "\b \b" removes it.
                    if (Console.CursorLeft == 0)
                    {
                        int currRow = Console.CursorTop;
                        if (showCancel)
                        {
                            Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 2);
                            for (int i = 0; i < Console.WindowWidth; i++)
                            {
                                Console.Write("\b \b");
                            }
                            Console.SetCursorPosition(0, Console.CursorTop  - 1);
                            Console.Write(g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                        }
                        Console.SetCursorPosition(record.start + 1, currRow - 1);
                        Console.Write("\b \b");
                    }
                    else
                    {
                        for (int i = 0; i < record.length; i++)
                        {
                            Console.Write("\b \b");
                        }
                    }
                    value = value[0..^1];
                }
            }
            else
            {
                // Control keys other than Esc (Tab, arrows, Enter's '\r') add nothing; Enter is
                // handled by the loop condition.
                if (char.IsControl(entry.KeyChar))
                {
                    if (showCancel && entry.Key == ConsoleKey.Escape)
                    {
                        Console.SetCursorPosition(0, Console.CursorTop + 3);
                        Console.WriteLine();
                        return string.Empty;
                    }
                }
                else
                {
                    // Keys typed once maxLength is reached are dropped without any sign.
                    if (value.Length < maxLength)
                    {
                        value += entry.KeyChar.ToString();
                        int startX = Console.CursorLeft;
                        if (hide){
                            Console.Write("*");
                        }
                        else
                        {
                            Console.Write(entry.KeyChar);
                        }
                        int endX = Console.CursorLeft;
                        recordStack.Push(new InputRecord{length = endX - startX, start = startX});
                        if (Console.CursorLeft >= Console.WindowWidth - 3)
                        {
                            Console.WriteLine();
                            if (showCancel)
                            {
                                originalCursorLeft = Console.CursorLeft;
                                Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 1);
                                for (int j = 0; j < Console.WindowWidth; j++)
                                {
                                    Console.Write("\b \b");
                                }
                                Console.WriteLine(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                                Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
                            }
                        }
                    }
                }
            }
        }while (key != ConsoleKey.Enter || string.IsNullOrEmpty(value));
        // With a hint, the cursor is already on the input row, so the hint row two below is
        // erased; without one, a plain line break ends the input line.
        if (showCancel)
        {
            Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 2);

            for(int i = 0; i < Console.WindowWidth; i++)
            {
                Console.Write("\b \b");
            }
        }
        else
        {
            Console.WriteLine();
        }
        return value;
    }

    /// <summary>
    /// Reads a file-system path with Tab completion and no length limit or masking. The first Tab
    /// lists matches for the text so far and shows the first as a pending suffix; each further Tab
    /// swaps in the next match. Typing, Backspace or Enter makes the pending suffix part of the
    /// value.
    /// </summary>
    public static string CommonInputWithPath(string def = null, bool showCancel = true)
    {
        string value = def ?? string.Empty;
        ConsoleKey? key = null;
        var recordStack  = new Stack<InputRecord>();
        int originalCursorLeft = Console.CursorLeft;
        if (showCancel)
        {
            Console.WriteLine(Environment.NewLine + Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
            Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
        }
        
        for (int i = 0; i < value.Length; i++)
        {
            int startX = Console.CursorLeft;
            Console.Write(value[i]);
            int endX = Console.CursorLeft;
            recordStack.Push(new InputRecord{length = endX - startX, start = startX});

            if (Console.CursorLeft >= Console.WindowWidth - 3)
            {
                Console.WriteLine();
                if (showCancel)
                {
                    originalCursorLeft = Console.CursorLeft;
                    Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 1);
                    for (int j = 0; j < Console.WindowWidth; j++)
                    {
                        Console.Write("\b \b");
                    }
                    Console.WriteLine(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                    Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
                }
            }
        }

        // Completion state: tabStr is the suffix shown but not yet in value, pathCount counts its
        // drawn characters, namePath lists candidate suffixes with pathIndex as the current one,
        // and tabRecordStack holds the suffix's character records.
        string tabStr = string.Empty;
        int pathCount = 0;
        List<string> namePath = null;
        int pathIndex = 0;
        bool pathMode = false;
        Stack<InputRecord> tabRecordStack  = new ();

        do
        {
            if (!SpinWait.SpinUntil(() => Console.KeyAvailable, 1000))
            {
                if (MenuManager.MainMenuSource.Token.IsCancellationRequested)
                {
                    MenuManager.MainMenuSource.Token.ThrowIfCancellationRequested();
                    return string.Empty;
                }
                continue;
            }
            var entry = Console.ReadKey(true);
            key = entry.Key;
            if (char.IsControl(entry.KeyChar))
            {
                switch (entry.Key)
                {
                    case ConsoleKey.Tab:
                        // Tab on empty input does nothing.
                        if (string.IsNullOrEmpty (value))
                            continue;

                        try
                        {
                            if (namePath == null)
                            {
                                // On Windows, a bare drive such as "C:" is skipped, because
                                // GetFullPath would turn it into that drive's current directory.
                                if (OperatingSystem.IsWindows() && (new Regex(@"^[a-zA-Z]:$").IsMatch(value)))
                                    continue;
                                string fPath =  Path.GetFullPath(value);
                                string totalPath = null;
                                // If the text names an existing directory, pathMode is set.
                                // Otherwise the parent directory is searched and the last segment
                                // is treated as a partial name.
                                if (Directory.Exists(fPath))
                                {
                                    totalPath = fPath;
                                    pathMode = true;
                                }
                                else
                                {
                                    totalPath = Path.GetDirectoryName(fPath);
                                    pathMode = false;
                                }
                                if (!string.IsNullOrEmpty(totalPath))
                                {
                                    string onlyName = Path.GetFileName(value);
                                    namePath = new();

                                    // A non-empty last segment means only entries that start with
                                    // it count, and only the rest of each name is kept. Example:
                                    // "/tmp/lo" with entries "log" and "logs.zip" gives the
                                    // suffixes "g" and "gs.zip".
                                    if (!string.IsNullOrEmpty(onlyName))
                                    {
                                        // When the text is itself an existing directory such as
                                        // "/home/u/sub", the last segment is cut off so its parent
                                        // is searched. "sub" then matches itself with an empty
                                        // suffix, along with siblings such as "subway".
                                        totalPath = pathMode ? totalPath.Remove(totalPath.LastIndexOf(onlyName), 
                                            Path.EndsInDirectorySeparator(onlyName) ? onlyName.Length + 1: onlyName.Length) : totalPath;

                                        foreach (var subFolder in Directory.GetDirectories(totalPath))
                                        {
                                            string pureSubFolder = Path.GetFileName(subFolder);
                                            if (pureSubFolder.StartsWith(onlyName))
                                                namePath.Add(pureSubFolder.Remove(0, onlyName.Length));
                                        }

                                        foreach (var subFile in Directory.GetFiles(totalPath))
                                        {
                                            string pureSubFile = Path.GetFileName(subFile);
                                            if (pureSubFile.StartsWith(onlyName))
                                                namePath.Add(pureSubFile.Remove(0, onlyName.Length));
                                        }

                                        // Directories come before files. The first candidate is
                                        // drawn at once and wraps rows the same way as typed text.
                                        if (namePath.Count > 0)
                                        {
                                            tabStr = namePath[0];
                                            foreach(var c in tabStr)
                                            {
                                                int startX = Console.CursorLeft;
                                                Console.Write(c);
                                                int endX = Console.CursorLeft;

                                                if (Console.CursorLeft >= Console.WindowWidth - 3)
                                                {
                                                    Console.WriteLine();
                                                    if (showCancel)
                                                    {
                                                        originalCursorLeft = Console.CursorLeft;
                                                        Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 1);
                                                        for (int j = 0; j < Console.WindowWidth; j++)
                                                        {
                                                            Console.Write("\b \b");
                                                        }
                                                        Console.WriteLine(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                                                        Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
                                                    }
                                                }
                                                tabRecordStack.Push(new InputRecord{length = endX - startX, start = startX});
                                                pathCount++;
                                            }
                                        }
                                        else
                                        {
                                            // With no match, namePath goes back to null, so the
                                            // next Tab scans again instead of cycling.
                                            namePath = null;
                                        }
                                    }
                                    else
                                    {
                                        // Text ending in a separator has an empty last segment, so
                                        // every entry of the directory becomes a full-name
                                        // candidate.
                                        foreach (var subFolder in Directory.GetDirectories(totalPath))
                                        {
                                            string pureSubFolder = Path.GetFileName(subFolder);
                                            namePath.Add(pureSubFolder);
                                        }

                                        foreach (var subFile in Directory.GetFiles(totalPath))
                                        {
                                            string pureSubFile = Path.GetFileName(subFile);
                                            namePath.Add(pureSubFile);
                                        }

                                        if (namePath.Count > 0)
                                        {
                                            tabStr = namePath[0];
                                            foreach(var c in tabStr)
                                            {
                                                int startX = Console.CursorLeft;
                                                Console.Write(c);
                                                int endX = Console.CursorLeft;

                                                if (Console.CursorLeft >= Console.WindowWidth - 3)
                                                {
                                                    Console.WriteLine();
                                                    if (showCancel)
                                                    {
                                                        originalCursorLeft = Console.CursorLeft;
                                                        Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 1);
                                                        for (int j = 0; j < Console.WindowWidth; j++)
                                                        {
                                                            Console.Write("\b \b");
                                                        }
                                                        Console.WriteLine(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                                                        Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
                                                    }
                                                }
                                                tabRecordStack.Push(new InputRecord{length = endX - startX, start = startX});
                                                pathCount++;
                                            }
                                        }
                                        else
                                        {
                                            namePath = null;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // On a later Tab, the drawn suffix is erased character by
                                // character from tabRecordStack, using the same row-wrap handling
                                // as Backspace.
                                for (int i = 0; i < pathCount; i++)
                                {
                                    var record = tabRecordStack.Pop();
                                    if (Console.CursorLeft == 0)
                                    {
                                        int currRow = Console.CursorTop;
                                        if (showCancel)
                                        {
                                            Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 2);
                                            for (int j = 0; j < Console.WindowWidth; j++)
                                            {
                                                Console.Write("\b \b");
                                            }
                                            Console.SetCursorPosition(0, Console.CursorTop  - 1);
                                            Console.Write(g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                                        }
                                        Console.SetCursorPosition(record.start + 1, currRow - 1);
                                        Console.Write("\b \b");
                                    }
                                    else
                                    {
                                        for (int j = 0; j < record.length; j++)
                                        {
                                            Console.Write("\b \b");
                                        }
                                    }
                                }
                                pathCount = 0;

                                // Moves to the next candidate and goes back to the first after the
                                // last; with a single candidate, the same suffix is drawn again.
                                if (pathIndex == namePath.Count - 1)
                                {
                                    pathIndex = 0;
                                }
                                else
                                {
                                    pathIndex++;
                                }
                                tabStr = namePath[pathIndex];

                                foreach(var c in tabStr)
                                {
                                    int startX = Console.CursorLeft;
                                    Console.Write(c);
                                    int endX = Console.CursorLeft;

                                    if (Console.CursorLeft >= Console.WindowWidth - 3)
                                    {
                                        Console.WriteLine();
                                        if (showCancel)
                                        {
                                            originalCursorLeft = Console.CursorLeft;
                                            Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 1);
                                            for (int j = 0; j < Console.WindowWidth; j++)
                                            {
                                                Console.Write("\b \b");
                                            }
                                            Console.WriteLine(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                                            Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
                                        }
                                    }
                                    tabRecordStack.Push(new InputRecord{length = endX - startX, start = startX});
                                    pathCount++;
                                }
                            }
                        }
                        catch
                        {
                        }
                        break;
                    case ConsoleKey.Backspace:
                        // Any pending suffix is first added to value and its records moved onto
                        // recordStack, so Backspace removes the suffix's last character. Then all
                        // completion state is cleared, so the next Tab scans the shortened text.
                        if (value.Length > 0)
                        {
                            if (!string.IsNullOrEmpty(tabStr))
                            {
                                while(tabRecordStack.Count > 0)
                                {
                                    recordStack.Push(tabRecordStack.Pop());
                                }
                                value += tabStr;
                            }
                            var record = recordStack.Pop();
                            if (Console.CursorLeft == 0)
                            {
                                int currRow = Console.CursorTop;
                                if (showCancel)
                                {
                                    Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 2);
                                    for (int i = 0; i < Console.WindowWidth; i++)
                                    {
                                        Console.Write("\b \b");
                                    }
                                    Console.SetCursorPosition(0, Console.CursorTop  - 1);
                                    Console.Write(g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                                }
                                Console.SetCursorPosition(record.start + 1, currRow - 1);
                                Console.Write("\b \b");
                            }
                            else
                            {
                                for (int i = 0; i < record.length; i++)
                                {
                                    Console.Write("\b \b");
                                }
                            }
                            value = value[0..^1];
                        }
                        pathCount = 0;
                        tabStr = string.Empty;
                        namePath = null;
                        pathIndex = 0;
                        break;
                    default:
                        // Esc returns an empty string here whether or not showCancel is set.
                        if (entry.Key == ConsoleKey.Escape)
                        {
                            Console.SetCursorPosition(0, Console.CursorTop + 3);
                            Console.WriteLine();
                            return string.Empty;
                        }
                        break;
                }
            }
            else
            {
                // A typed character first makes the pending suffix part of the value and resets
                // completion, so the next Tab completes the longer text.
                if (!string.IsNullOrEmpty(tabStr))
                {
                    while(tabRecordStack.Count > 0)
                    {
                        recordStack.Push(tabRecordStack.Pop());
                    }
                    value += tabStr;
                }
                pathCount = 0;
                tabStr = string.Empty;
                namePath = null;
                pathIndex = 0;
                int startX = Console.CursorLeft;
                Console.Write(entry.KeyChar);
                int endX = Console.CursorLeft;
                if (Console.CursorLeft >= Console.WindowWidth - 3)
                {
                    Console.WriteLine();
                    if (showCancel)
                    {
                        originalCursorLeft = Console.CursorLeft;
                        Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 1);
                        for (int j = 0; j < Console.WindowWidth; j++)
                        {
                            Console.Write("\b \b");
                        }
                        Console.WriteLine(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterEscToCancel]]);
                        Console.SetCursorPosition(originalCursorLeft, Console.CursorTop - 3);
                    }
                }
                recordStack.Push(new InputRecord{length = endX - startX, start = startX});
                value += entry.KeyChar;
            }
        }while (key != ConsoleKey.Enter || string.IsNullOrEmpty(value));

        // A suffix still pending when Enter is pressed becomes part of the returned path.
        if (!string.IsNullOrEmpty(tabStr))
        {
            value += tabStr;
        }

        if (showCancel)
        {
            Console.SetCursorPosition(Console.WindowWidth - 1, Console.CursorTop + 2);
            for(int i = 0; i < Console.WindowWidth; i++)
            {
                Console.Write("\b \b");
            }
        }
        else
        {
            Console.WriteLine();
        }
        return value;
    }

    /// <summary>
    /// A server operation run by CommitToServer; it returns true on success and may throw
    /// HttpRequestException, for example with status 401 to ask for a login.
    /// </summary>
    public delegate Task<bool> PAAction();

    /// <summary>
    /// Runs a server action and maps the outcome to an int: 1 when the action returns true, 0 when
    /// it returns false or fails. On 401 the user is asked to log in once and the action is
    /// retried; when the login does not return 1, its result is passed back unchanged. Only
    /// HttpRequestException and the timeout's TaskCanceledException are caught, so every other
    /// exception reaches the caller.
    /// </summary>
    public static async Task<int> CommitToServer(PAAction action)
    {
        int ret = 0;
        try
        {
            ret = await action() ? 1 : 0;
        }
        catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
        {
            if ((e as HttpRequestException)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                ret = await UserManager.RequestLogin();

                if (ret == 1)
                {
                    try
                    {
                        // A failure on the retry prints its message and gives 0; a second 401 here
                        // does not ask for another login.
                        ret = await action() ? 1 : 0;
                    }
                    catch (Exception eLogin) when (eLogin is HttpRequestException || eLogin is TaskCanceledException)
                    {
                        ret = 0;
                        Console.WriteLine(eLogin.Message);
                        EnterAnyKeyToContinue();
                    }
                }
            }
            else
            {
                Console.WriteLine(e.Message);
                EnterAnyKeyToContinue();
            }
        }
        return ret;
    }

    /// <summary>
    /// Waits for one key, which is not echoed, and does not check the menu cancellation token.
    /// </summary>
    public static void EnterAnyKeyToContinue()
    {
        Console.Write(Environment.NewLine + g_localizer[Localization.LocalizationDefine[Word.EnterAnyKeyToContinue]]);
        _ = Console.ReadKey(true);
        Console.WriteLine(Environment.NewLine);
    }

    /// <summary>
    /// Gives lowercase "true" or "false", unlike bool.ToString(), which gives "True" or "False".
    /// </summary>
    public static string ConvertTrueFalseString(bool value)
    {
        if (value)
            return "true";
        else
            return "false";
    }
    
    /// <summary>
    /// Synchronous GET that returns a response with a success status, or null after the error is
    /// shown or the login is declined. A timeout surfaces as TaskCanceledException, is printed and
    /// also gives null.
    /// </summary>
    public static HttpResponseMessage GetAsyncForAuth(string path)
    {
        try
        {
            // Blocks on the task; a failed request throws its own HttpRequestException, which is
            // handled here like the one from EnsureSuccessStatusCode.
            Task<HttpResponseMessage> responseTask = Program.client.GetAsync(path);
            var response = responseTask.GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return response;
        }
        catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
        {
            if ((e as HttpRequestException)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A login that does not return 1 gives null, which the callers take as going
                // back.
                if (UserManager.RequestLogin().GetAwaiter().GetResult() != 1)
                    return null;

                // The retry goes back through this same method, so a second 401 after logging in
                // asks for another login instead of failing.
                return GetAsyncForAuth(path);
            }
            Console.WriteLine(e.Message);
            EnterAnyKeyToContinue();
            return null;
        }
    }
    
    /// <summary>
    /// Same as the one-argument GetAsyncForAuth, except logined is set to true once a login has
    /// succeeded, so the caller can tell that the session changed.
    /// </summary>
    public static HttpResponseMessage GetAsyncForAuth(string path, ref bool logined)
    {
        try
        {
            Task<HttpResponseMessage> responseTask = Program.client.GetAsync(path);
            var response = responseTask.GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return response;
        }
        catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
        {
            if ((e as HttpRequestException)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                if (UserManager.RequestLogin().GetAwaiter().GetResult() != 1)
                    return null;
                // The retry uses the one-argument overload, so later logins inside it do not touch
                // logined again; it is already true by then.
                logined = true;
                return GetAsyncForAuth(path);
            }
            Console.WriteLine(e.Message);
            EnterAnyKeyToContinue();
            return null;
        }
    }

    /// <summary>
    /// Synchronous POST of a form that returns a response with a success status, or null after the
    /// error is shown or the login is declined.
    /// </summary>
    public static HttpResponseMessage PostAsyncForAuth(string path, FormUrlEncodedContent form)
    {
        try
        {
            Task<HttpResponseMessage> responseTask = Program.client.PostAsync(path, form);
            var response = responseTask.GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return response;
        }
        catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
        {
            if ((e as HttpRequestException)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                if (UserManager.RequestLogin().GetAwaiter().GetResult() != 1)
                    return null;

                // After a login, the same form object is sent again with the retry.
                return PostAsyncForAuth(path, form);
            }
            Console.WriteLine(e.Message);
            EnterAnyKeyToContinue();
            return null;
        }
    }
}
