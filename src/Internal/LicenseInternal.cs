/*
 * Holds a component license decoded from a license key. Validate sends the key to LicenseHelper,
 * base64-decodes the payload it returns, and reads a flag word followed by optional fields in a
 * fixed order. UpdateState then sets the usage flags from the expiry, trial and subscription
 * rules. Two flag words link the methods: stateFlags records what the license contains and which
 * checks have run, and usageFlags holds the current restriction that the accessors report. Static
 * fields are shared by all instances, so a finished machine check is not repeated and reminders
 * are throttled across the process.
 */
namespace DravoTec.WinForms.Internal
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Derives from the framework License class and implements ILicense. The explicit ILicense
    /// members compute trial, expiry, serial and message views from the fields that Validate
    /// decoded; until a key validates they see the constructor defaults.
    /// </summary>
    internal sealed class ChartLicense : License, ILicense
    {
        /// <summary>
        /// IsIssuedWithinVersion compares this value with the public key token string of the
        /// executing assembly, and any other token makes that check fail.
        /// </summary>
        internal const string AssemblyTokenHash = "a1878e2052c08dce";
        private const int KeySize = 6;
        private const string RegistryRoot = @"Software\SysaVo, Inc.\Subscription";
        /// <summary>
        /// UpdateState tests this as a mask: the period check runs only when every bit of this
        /// value is present in stateFlags. Validate adds it for serial-mode keys.
        /// </summary>
        private const ResourceKind TrialExtensionFlags = (ResourceKind)5;
        private const ResourceKind ExpiryPendingFlag = (ResourceKind)0x02000000;
        private const ResourceKind SerialPendingFlag = (ResourceKind)0x10000000;
        private const ResourceKind ReminderFlag = (ResourceKind)0x20000000;
        private const ResourceKind MachineMismatchFlag = (ResourceKind)0x00100000;
        /// <summary>
        /// Validate sets these after a successful decode. UpdateState always removes
        /// ExpiryPendingFlag, and removes SerialPendingFlag depending on stepKind.
        /// </summary>
        private const ResourceKind LoadedFlags = SerialPendingFlag | ExpiryPendingFlag;
        /// <summary>
        /// Validate adds these to stateFlags when the machine binding cannot be confirmed but
        /// loading continues. ClearVerified later removes only the ReminderFlag part.
        /// </summary>
        private const ResourceKind MismatchFlags = ReminderFlag | MachineMismatchFlag;
        /// <summary>
        /// Static and shared by every instance. ShouldShowReminder returns true while this is
        /// false.
        /// </summary>
        private static bool reminderShown;
        private Type callerType;
        private string licenseKey;
        /// <summary>
        /// Describes what the decoded license carries and which checks have run. Bits are only
        /// added, except where UpdateState, ClearVerified or SetStateFlags remove them.
        /// </summary>
        private ResourceKind stateFlags;
        /// <summary>
        /// The current restriction reported to the host. Validate and UpdateState usually overwrite
        /// it with a single value, so any bits set earlier do not survive a revalidation.
        /// </summary>
        private ResourceKind usageFlags;
        private DateTime issueDate;
        private int serialNumber;
        /// <summary>
        /// Length in days of the term counted from issueDate. A value of 0 means a non-trial
        /// license; the default is 30, and serial-mode keys get 60.
        /// </summary>
        private int trialDays;
        /// <summary>
        /// Window in days used by IsRemainingExpired. Zero or less means no window, and -1 makes
        /// EvaluateAccess deny access.
        /// </summary>
        private int periodDays;
        private char licenseTypeChar;
        private char licenseLevelChar;
        private string message;
        /// <summary>
        /// Chosen by the payload, and set to First when the payload has no such field. UpdateState
        /// tests its Second and Third bits to decide whether SerialPendingFlag stays.
        /// </summary>
        private StepKind stepKind;
        private string noticeMessage;
        private string expiredMessage;
        /// <summary>
        /// Static. Once the machine key has passed, or been marked as a mismatch, later Validate
        /// calls anywhere in the process skip MachineInfo.IsLicenseValid.
        /// </summary>
        private static bool machineVerified;
        private string userName;
        private string extra;
        private string machineKey;
        /// <summary>
        /// Static counter of ShouldShowReminder calls made while reminderShown is true. It is never
        /// reset, so it counts across every instance in the process.
        /// </summary>
        private static int reminderCounter;
        /// <summary>
        /// Values of the "caller" and "callerApp" extra fields. Validate clears them at its start
        /// and fills them again at its end, and InitializeCaller compares them with assembly keys.
        /// </summary>
        private string callerKey;
        private string callerAppKey;

        /// <summary>
        /// A nonzero usage is ORed into the default usage flags before validation, but Validate may
        /// overwrite it.
        /// </summary>
        public ChartLicense(Type type, string licenseKey, bool forceSerialMode, ResourceKind usage) : this(type)
        {
            this.licenseKey = licenseKey;
            if (usage != 0)
            {
                this.usageFlags |= usage;
            }
            this.Validate(forceSerialMode, null);
        }

        /// <summary>
        /// Sets the unlicensed defaults that remain when no key validates: a 30-day term, type and
        /// level 'T', and StepKind.Fourth.
        /// </summary>
        public ChartLicense(Type type)
        {
            this.callerType = type;
            this.usageFlags = ResourceKind.Cell;
            this.trialDays = 30;
            this.licenseTypeChar = 'T';
            this.licenseLevelChar = 'T';
            this.stepKind = StepKind.Fourth;
        }

        /// <summary>Loads the license data from a file (stream)</summary>
        /// <param name="stream">The stream contaning the license data</param>
        public void LoadFromStream(Stream stream)
        {
            // Header lines are skipped up to the first empty line, and everything after that line
            // becomes the key. If no empty line exists, or a read throws, no key is set and
            // Validate does not run.
            StreamReader reader = new StreamReader(stream);
            bool flag = true;
            while (flag)
            {
                string str;
                try
                {
                    str = reader.ReadLine();
                }
                catch
                {
                    break;
                }
                if (str == null)
                {
                    break;
                }
                if (str.Length == 0)
                {
                    flag = false;
                }
            }
            if (!flag)
            {
                this.SetLicenseKey(reader.ReadToEnd());
            }
            // Closing the reader also closes the stream that was passed in.
            reader.Close();
        }

        public void SetLicenseKey(string licenseKey)
        {
            this.licenseKey = licenseKey;
            // Validates as a non-forced check and re-reads every decoded field from the new key.
            this.Validate(false, null);
        }

        public override string LicenseKey
        {
            get { return this.licenseKey; }
        }

        public override void Dispose()
        {
        }

        /// <summary>Verifies the installed license agreement.</summary>
        internal void Validate(bool forceSerialMode, string licenseText)
        {
            // Cleared first so that a failed or partial decode never keeps values from an earlier
            // key.
            this.machineKey = null;
            this.callerKey = null;
            this.callerAppKey = null;
            // These defaults remain when the method returns early (null key, failed verification
            // or bad base64), apart from any change the helper makes to usageFlags.
            this.stateFlags |= ResourceKind.Cell;
            this.usageFlags |= ResourceKind.Node;
            if (this.licenseKey == null)
            {
                return;
            }
            // Only LicenseHelper.ValidateLicense can set this; the licenseText path leaves it
            // false.
            bool serialMode = false;
            string str;
            if (licenseText == null)
            {
                if (!LicenseHelper.ValidateLicense(this.callerType, this.licenseKey, out str, out serialMode, ref this.usageFlags))
                {
                    return;
                }
            }
            else if (!LicenseHelper.VerifyLicenseText(licenseText, this.licenseKey, out str, ref this.usageFlags))
            {
                return;
            }
            byte[] buffer;
            try
            {
                buffer = Convert.FromBase64String(str);
            }
            catch
            {
                return;
            }
            MemoryStream input = new MemoryStream(buffer, false);
            BinaryReader reader = new BinaryReader(input);
            // The payload starts with an Int32 that is skipped, then an Int32 flag word. Each
            // later field is present only when its flag bit is set, and the fields must be read in
            // exactly this order because the reader moves forward only.
            reader.ReadInt32();
            ResourceKind previousFlags = this.stateFlags;
            this.stateFlags |= (ResourceKind) reader.ReadInt32();
            // A Column header is a double, an Int32 and a string, all skipped, then a count. A
            // count above 1 rejects the license with usageFlags set to Column. Otherwise the next
            // Int32, combined with the flags held before the first flag word, replaces that first
            // word.
            if ((this.stateFlags & ResourceKind.Column) != 0)
            {
                reader.ReadDouble();
                reader.ReadInt32();
                reader.ReadString();
                int count = reader.ReadInt32();
                if (count > 1)
                {
                    this.usageFlags = ResourceKind.Column;
                    return;
                }
                this.stateFlags = previousFlags | (ResourceKind) reader.ReadInt32();
            }
            // A Row payload carries only a usage value. It becomes usageFlags and nothing else is
            // read, so the machine check and UpdateState do not run.
            if ((this.stateFlags & ResourceKind.Row) != 0)
            {
                this.usageFlags = (ResourceKind) reader.ReadInt32();
                return;
            }
            if ((this.stateFlags & ResourceKind.Text) != 0)
            {
                // Only the date part is kept, so every later period check compares whole days.
                this.issueDate = AdornmentPainter.DoubleToDate(reader.ReadDouble()).Date;
            }
            if ((this.stateFlags & ResourceKind.Image) != 0)
            {
                this.serialNumber = reader.ReadInt32();
            }
            // Without the Sound bit, trialDays becomes 0. That turns off ILicense.Trial and
            // IsSubscription.
            if ((this.stateFlags & ResourceKind.Sound) != 0)
            {
                this.trialDays = reader.ReadInt32();
            }
            else
            {
                this.trialDays = 0;
            }
            if ((this.stateFlags & ResourceKind.Font) != 0)
            {
                reader.ReadInt32();
            }
            if ((this.stateFlags & ResourceKind.Binary) != 0)
            {
                this.userName = reader.ReadString();
            }
            if ((this.stateFlags & ResourceKind.Xml) != 0)
            {
                reader.ReadString();
            }
            if ((this.stateFlags & ResourceKind.Json) != 0)
            {
                this.extra = reader.ReadString();
            }
            if ((this.stateFlags & ResourceKind.Style) != 0)
            {
                reader.ReadInt32();
            }
            // Only the first character is kept; an empty string keeps the previous value, which is
            // 'T' by default.
            if ((this.stateFlags & ResourceKind.Cursor) != 0)
            {
                string typeText = reader.ReadString();
                if ((typeText != null) && (typeText.Length > 0))
                {
                    this.licenseTypeChar = typeText[0];
                }
            }
            if ((this.stateFlags & ResourceKind.Layout) != 0)
            {
                this.periodDays = reader.ReadInt32();
            }
            else
            {
                this.periodDays = 0;
            }
            if ((this.stateFlags & ResourceKind.Matrix) != 0)
            {
                reader.ReadString();
                reader.ReadInt32();
            }
            if ((this.stateFlags & ResourceKind.Icon) != 0)
            {
                reader.ReadString();
            }
            if ((this.stateFlags & ResourceKind.Brush) != 0)
            {
                string levelText = reader.ReadString();
                if ((levelText != null) && (levelText.Length > 0))
                {
                    this.licenseLevelChar = levelText[0];
                }
            }
            if ((this.stateFlags & ResourceKind.Color) != 0)
            {
                this.machineKey = reader.ReadString();
            }
            if ((this.stateFlags & ResourceKind.Pen) != 0)
            {
                reader.ReadString();
            }
            // A missing Shape field resets stepKind to First instead of keeping the constructor
            // default.
            if ((this.stateFlags & ResourceKind.Shape) != 0)
            {
                this.stepKind = (StepKind) reader.ReadInt32();
            }
            else
            {
                this.stepKind = StepKind.First;
            }
            if ((this.stateFlags & ResourceKind.Region) != 0)
            {
                this.noticeMessage = reader.ReadString();
            }
            if ((this.stateFlags & ResourceKind.Path) != 0)
            {
                this.expiredMessage = reader.ReadString();
            }
            // Serial-mode keys always get a 60-day term plus the TrialExtensionFlags mask, so
            // UpdateState will check the period.
            if (serialMode)
            {
                this.trialDays = 60;
                this.stateFlags |= TrialExtensionFlags;
            }
            // The decode has succeeded by this point. usageFlags is cleared before the machine
            // check and UpdateState settle the final value.
            this.usageFlags = 0;
            this.stateFlags |= LoadedFlags;
            reader.Close();
            input.Close();
            // Runs when the caller forces it or when the payload sets Table. Without a machine
            // key, only a Table license is marked with MismatchFlags; a forced check with no key
            // passes on.
            if (forceSerialMode || ((this.stateFlags & ResourceKind.Table) != 0))
            {
                if (this.machineKey == null)
                {
                    if ((this.stateFlags & ResourceKind.Table) != 0)
                    {
                        this.stateFlags |= MismatchFlags;
                    }
                }
                else if (!machineVerified)
                {
                    if (!MachineInfo.IsLicenseValid(this.stateFlags, this.machineKey, ref this.usageFlags))
                    {
                        // On failure, a forced check or a license without Table stops here with
                        // Color in usageFlags and skips UpdateState. A Table license goes on
                        // loading with MismatchFlags.
                        if (((this.stateFlags & ResourceKind.Table) == 0) || forceSerialMode)
                        {
                            this.usageFlags |= ResourceKind.Color;
                            return;
                        }
                        this.stateFlags |= MismatchFlags;
                    }
                    // Set after both outcomes that reach this line, so later instances skip the
                    // check.
                    machineVerified = true;
                }
            }
            this.callerKey = this.GetExtraField("caller");
            this.callerAppKey = this.GetExtraField("callerApp");
            this.UpdateState();
        }

        /// <summary>
        /// Does nothing unless Node is in stateFlags, coming from the decoded flag word or from an
        /// earlier pass of this method. It reads the current UTC date, so calling it again
        /// re-evaluates expiry.
        /// </summary>
        internal void UpdateState()
        {
            if ((this.stateFlags & ResourceKind.Node) == 0)
            {
                return;
            }
            this.stateFlags &= ~ExpiryPendingFlag;
            bool expired = this.IsRemainingExpired();
            // The notice message is used when present. An expired window replaces it with
            // expiredMessage, even when that is null.
            if ((this.stateFlags & ResourceKind.Region) != 0)
            {
                this.message = this.noticeMessage;
            }
            if (expired)
            {
                this.message = this.expiredMessage;
                // When expired, SerialPendingFlag stays only if stepKind has the Third bit;
                // otherwise it stays only if stepKind has the Second bit.
                if ((this.stepKind & StepKind.Third) == 0)
                {
                    this.stateFlags &= ~SerialPendingFlag;
                }
            }
            else if ((this.stepKind & StepKind.Second) == 0)
            {
                this.stateFlags &= ~SerialPendingFlag;
            }
            if ((this.stateFlags & TrialExtensionFlags) == TrialExtensionFlags)
            {
                bool valid;
                // Subscriptions are checked against the assembly build date, and other terms
                // against today. A failure sets usageFlags to Text and ends the pass.
                if (this.IsSubscription())
                {
                    valid = this.IsIssuedWithinVersion();
                }
                else
                {
                    valid = this.IsWithinPeriod(this.trialDays);
                }
                if (!valid)
                {
                    this.usageFlags = ResourceKind.Text;
                    return;
                }
            }
            // Group, set by MarkAsVerified, forces usageFlags to Group. usageFlags is cleared to 0
            // only when no check has failed.
            if ((this.stateFlags & ResourceKind.Group) != 0)
            {
                this.usageFlags = ResourceKind.Group;
                return;
            }
            this.stateFlags |= ResourceKind.Node;
            this.usageFlags = 0;
        }

        internal bool IsWithinPeriod(int days)
        {
            DateTime today = DateTime.UtcNow.Date;
            // Both ends are inclusive, in UTC whole days. With issueDate D and days 30, the result
            // is true from D through D+30 and false before D; with days 0 only D itself passes.
            return ((today >= this.issueDate) && (today <= this.issueDate.AddDays((double) days)));
        }

        internal bool IsIssuedWithinVersion()
        {
            // The build timestamp is the fixed base date plus Version.Build days plus
            // Version.Revision * 2 seconds. Example: Build 100 and Revision 0 give base+100 days.
            // A license issued at base+80 with trialDays 30 ends at base+110 and passes, but with
            // trialDays 10 it ends at base+90 and fails.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            if (LicenseHelper.GetPublicKeyTokenString(executingAssembly) != AssemblyTokenHash)
            {
                return false;
            }
            Version version = executingAssembly.GetName().Version;
            return (this.issueDate.AddDays((double) this.trialDays) >= (new DateTime(2000, 1, 1).AddDays((double) version.Build).AddSeconds((double) (version.Revision * 2))));
        }

        internal bool IsRemainingExpired()
        {
            // With no window configured, the license never expires through this check.
            if (this.periodDays <= 0)
            {
                return false;
            }
            return !this.IsWithinPeriod(this.periodDays);
        }

        internal string GetExtraField(string name)
        {
            int index = -1;
            if (this.extra != null)
            {
                // Takes the first match of "name=". For extra "a=1;caller=XYZ;b=2" and name
                // "caller", the match is at index 4 and the next ';' is at 14. The start moves to
                // 11, giving "XYZ". A last field without ';' runs to the end of the string.
                index = this.extra.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}=", new object[] { name }));
            }
            if (index == -1)
            {
                return null;
            }
            int num2 = this.extra.IndexOf(';', index);
            if (num2 == -1)
            {
                num2 = this.extra.Length;
            }
            index += name.Length + 1;
            return this.extra.Substring(index, num2 - index);
        }

        internal bool EvaluateAccess(bool force)
        {
            if (this.periodDays == -1)
            {
                return false;
            }
            // When not forced, a license without Table is granted at once. Otherwise Group denies,
            // and a cached Column grants without checking again.
            if (!force && ((this.stateFlags & ResourceKind.Table) == 0))
            {
                return true;
            }
            if ((this.stateFlags & ResourceKind.Group) != 0)
            {
                return false;
            }
            if ((this.stateFlags & ResourceKind.Column) != 0)
            {
                return true;
            }
            ResourceKind flags = 0;
            if (this.machineKey == null)
            {
                return false;
            }
            // The flags this check returns go to a local and are dropped. On success Column is
            // cached, so later calls return true at once.
            if (!MachineInfo.IsLicenseValid(this.stateFlags | ResourceKind.Table, this.machineKey, ref flags))
            {
                return false;
            }
            this.stateFlags |= ResourceKind.Column;
            return true;
        }

        internal ChartLicense Clone()
        {
            // Shallow copy. The strings are shared, but the two flag words become independent in
            // each copy.
            return (ChartLicense) base.MemberwiseClone();
        }

        internal ChartLicense Prepare(bool clone, bool verified)
        {
            ChartLicense license;
            if (!clone)
            {
                license = this;
            }
            else
            {
                license = this.Clone();
            }
            // When verified is false and no reminder is due, only ReminderFlag is removed from the
            // result. Otherwise the result gets Group. If verified is true, short-circuiting keeps
            // the static reminder counter from advancing.
            if (!verified && !this.ShouldShowReminder())
            {
                license.usageFlags &= ~ReminderFlag;
                return license;
            }
            license.MarkAsVerified();
            return license;
        }

        internal bool HasRuntimeFlag()
        {
            return ((this.usageFlags & ResourceKind.Group) != 0);
        }

        /// <summary>
        /// Example: after SetReminderShown(true) with reminderCounter at 0, calls 1 to 4 return
        /// false. The fifth call returns true and clears reminderShown, so the next call returns
        /// true without counting.
        /// </summary>
        internal bool ShouldShowReminder()
        {
            if (!reminderShown)
            {
                return true;
            }
            reminderCounter++;
            if (reminderCounter % 5 != 0)
            {
                return false;
            }
            reminderShown = false;
            return true;
        }

        internal void MarkAsVerified()
        {
            // Group in usageFlags is what HasRuntimeFlag reports. Group in stateFlags makes
            // UpdateState set usageFlags to Group and makes EvaluateAccess deny forced or Table
            // checks.
            this.stateFlags |= ResourceKind.Group;
            this.usageFlags |= ResourceKind.Group;
        }

        internal void ClearVerified()
        {
            // Removes the ReminderFlag part of MismatchFlags from both words and keeps
            // MachineMismatchFlag.
            this.stateFlags &= ~ReminderFlag;
            this.usageFlags &= ~ReminderFlag;
        }

        internal ResourceKind GetUsageFlags()
        {
            return this.usageFlags;
        }

        internal void SetUsageFlags(ResourceKind flags)
        {
            // Both setters replace the whole flag word, so callers must merge bits themselves.
            this.usageFlags = flags;
        }

        internal ResourceKind GetStateFlags()
        {
            return this.stateFlags;
        }

        internal void SetStateFlags(ResourceKind flags)
        {
            this.stateFlags = flags;
        }

        internal static bool GetReminderShown()
        {
            return reminderShown;
        }

        internal static void SetReminderShown(bool value)
        {
            reminderShown = value;
        }

        /// <summary>Removes license serial number in memory.</summary>
        internal void ResetLicenseKey()
        {
            // Only the key is cleared. Decoded fields and flags stay until the next Validate,
            // which then returns early because the key is null.
            this.licenseKey = null;
        }

        internal char GetLicenseType()
        {
            return this.licenseTypeChar;
        }

        internal char GetLicenseLevel()
        {
            return this.licenseLevelChar;
        }

        internal bool IsSubscription()
        {
            // A trialDays of 0 rules out a subscription even when the type character is 'S'.
            return ((this.trialDays != 0) && (this.licenseTypeChar == 'S'));
        }

        string ILicense.Extra
        {
            get { return this.extra; }
        }

        bool ILicense.Trial
        {
            get { return (this.trialDays != 0); }
        }

        bool ILicense.Expired
        {
            // For a non-trial license (trialDays 0), this is true on every day except the issue
            // day.
            get { return !this.IsWithinPeriod(this.trialDays); }
        }

        string ILicense.Serial
        {
            get { return this.ComputeSerial(); }
        }

        string ILicense.Message
        {
            get { return this.message; }
        }

        int ILicense.DaysRemaining
        {
            get
            {
                // Example: a license issued 10 days ago with trialDays 30 gives 20. The value
                // turns negative once the term has ended.
                DateTime now = DateTime.UtcNow.Date;
                DateTime time = this.issueDate.AddDays(this.trialDays);
                return (int) (time - now).TotalDays;
            }
        }

        internal string ComputeSerial()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            // Throws when userName is null, because GetBytes rejects null; d() checks for that
            // first. Example: serialNumber 42 gives "000042" and the product 250614. The user name
            // "A" (byte 65) turns that into 16289910, and the result is "A090908024621".
            string str = this.serialNumber.ToString(invariantCulture).PadLeft(6, '0');
            // The product wraps in 32-bit arithmetic. Each ASCII byte of the user name multiplies
            // it further, stopping at the first zero byte.
            uint num = (uint) (this.serialNumber * 13 * 27 * 17);
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] nameBytes = encoding.GetBytes(this.userName);
            for (int i = 0; i < nameBytes.Length; i++)
            {
                if (nameBytes[i] == 0)
                {
                    break;
                }
                num *= nameBytes[i];
            }
            string str2 = num.ToString(invariantCulture).PadLeft(6, '0');
            int length;
            string hash = this.userName;
            int num5 = 0;
            int num6 = 0;
            // Appends twelve characters, two per pass: digit i of the padded serial, then digit
            // 5-i of the padded product. When either string is longer than six characters, only
            // its first six are used.
            while (num5 < 12)
            {
                string str3 = str.Substring(num6, 1);
                length = hash.Length;
                hash = hash.Insert(length, str3);
                num5++;
                string str4 = str2.Substring((6 - num6) - 1, 1);
                length = hash.Length;
                hash = hash.Insert(length, str4);
                num5++;
                num6++;
            }
            return hash;
        }

        internal void InitializeCaller(Type type)
        {
            // callerApp takes precedence. When it is present, only the entry assembly's token is
            // compared and the caller check is skipped. A mismatch adds Footer, which b() reports.
            if (!AdornmentPainter.IsNullOrEmpty(this.callerAppKey))
            {
                string entryKey = LicenseHelper.GetPublicKeyTokenString(Assembly.GetEntryAssembly());
                if (this.callerAppKey != entryKey)
                {
                    this.usageFlags |= ResourceKind.Footer;
                }
                return;
            }
            if (AdornmentPainter.IsNullOrEmpty(this.callerKey))
            {
                return;
            }
            string key = LicenseHelper.GetCallerAssemblyKey(type, null);
            if (this.callerKey != key)
            {
                this.usageFlags |= ResourceKind.Footer;
            }
        }

        private bool MatchesKey(string expected, string actual)
        {
            // An empty expected key returns false without setting a flag. A different key returns
            // false and also adds Footer.
            if (AdornmentPainter.IsNullOrEmpty(expected))
            {
                return false;
            }
            if (expected == actual)
            {
                return true;
            }
            this.usageFlags |= ResourceKind.Footer;
            return false;
        }

        internal void CheckReminder()
        {
            if (!this.IsSubscription())
            {
                return;
            }
            // A named thread data slot makes the method finish at most once per thread. A return
            // for a zero interval does not set the slot, so that case is evaluated again on the
            // next call.
            LocalDataStoreSlot namedDataSlot = Thread.GetNamedDataSlot("ELDEVEX.SubscriptionExpired");
            if (Thread.GetData(namedDataSlot) != null)
            {
                return;
            }
            int interval = 0;
            int daysRemaining = ((ILicense) this).DaysRemaining;
            // Interval in days between reminders. When expired, it comes from the SUBNAG extra
            // field, or is 1 if that field is missing or not a number. Otherwise it is 1 within 7
            // days, 3 within 30, 7 within 60, and none beyond. Example: 20 days left gives 3, so a
            // reminder shown 2 days ago is skipped and one shown 3 days ago is repeated.
            if (((ILicense) this).Expired)
            {
                if (!int.TryParse(this.GetExtraField("SUBNAG"), out interval))
                {
                    interval = 1;
                }
            }
            else if (daysRemaining <= 60)
            {
                if (daysRemaining <= 7)
                {
                    interval = 1;
                }
                else if (daysRemaining <= 30)
                {
                    interval = 3;
                }
                else
                {
                    interval = 7;
                }
            }
            if (interval == 0)
            {
                return;
            }
            bool showReminder = true;
            // The last reminder day is stored under a fixed subkey of the current user's hive,
            // which is created on first use.
            RegistryKey subKey = Registry.CurrentUser.OpenSubKey(RegistryRoot, true);
            if (subKey == null)
            {
                subKey = Registry.CurrentUser.CreateSubKey(RegistryRoot, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            object lastReminder = subKey.GetValue("LastReminder");
            DateTime lastDate;
            if ((lastReminder != null) && DateTime.TryParse(lastReminder.ToString(), out lastDate))
            {
                double elapsed = (DateTime.UtcNow.Date - lastDate).TotalDays;
                // A negative elapsed value, meaning a stored date in the future, does not suppress
                // the reminder.
                if ((elapsed < interval) && (elapsed >= 0d))
                {
                    showReminder = false;
                }
            }
            if (showReminder)
            {
                // Written in the current culture's default date format, which TryParse reads back
                // with the same culture.
                subKey.SetValue("LastReminder", DateTime.UtcNow.Date.ToString());
                this.ShowSubscriptionReminder(daysRemaining);
            }
            subKey.Close();
            // Set whether or not a reminder was shown, so the thread does not check again.
            Thread.SetData(namedDataSlot, true);
        }

        /// <summary>Returns the extra fields of the license ("name=value;..."), null when none.</summary>
        internal string GetKey()
        {
            return this.extra;
        }

        /// <summary>Extra license fields, read by the upgrade prompt.</summary>
        internal string w()
        {
            return this.GetKey();
        }

        /// <summary>True when the license was issued for another caller (use is restricted).</summary>
        internal bool b()
        {
            return (this.usageFlags & ResourceKind.Footer) == ResourceKind.Footer;
        }

        /// <summary>True when the license grants access (see <see cref="EvaluateAccess"/>).</summary>
        internal bool b(bool force)
        {
            return this.EvaluateAccess(force);
        }

        /// <summary>Serial shown in the about/watermark text.</summary>
        internal object d()
        {
            if (this.userName == null)
            {
                return this.serialNumber;
            }
            return this.ComputeSerial();
        }

        /// <summary>The license state flags.</summary>
        internal ResourceKind f()
        {
            return this.stateFlags;
        }

        /// <summary>The notice (or expiry) message of the license, null when none.</summary>
        internal string o()
        {
            return this.message;
        }

        private void ShowSubscriptionReminder(int daysRemaining)
        {
            // Loads an assembly by path from the common program files folder and calls its static
            // Show method through reflection with the days remaining and the computed serial. A
            // missing file, type or method surfaces as an exception from this method.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"SysaVo\License Manager\SysaVo.LicenseManager.exe");
            Assembly assembly = Assembly.LoadFile(path);
            Type type = assembly.GetType("SysaVo.LicenseManager.SubscriptionDesignTimeUI");
            MethodInfo method = type.GetMethod("Show");
            method.Invoke(null, new object[] { daysRemaining, ((ILicense) this).Serial });
        }
    }
}
