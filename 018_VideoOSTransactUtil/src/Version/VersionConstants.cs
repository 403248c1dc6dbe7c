/*
 * The names, captions and images of the product that the parts show. The images are plain
 * placeholders drawn in code.
 */
using System;
using System.Drawing;
using System.IO;

namespace VideoOS.Transact.Version
{
    /// <summary>
    /// Names, texts and images of the product.
    /// </summary>
    public static class VersionConstants
    {
        private static readonly Color PlaceholderColor = Color.SteelBlue;
        private static Icon _transactIcon;

        /// <summary>The full product name (captions of message boxes, the tray icon's text).</summary>
        public const string ProductNameFull = "Transact";
        /// <summary>The build number shown in the About box.</summary>
        public const string BuildNumber = "1";
        /// <summary>The copyright line shown in the About box.</summary>
        public const string Copyright = "Copyright © " + ProductNameFull;
        /// <summary>The caption of the administration program.</summary>
        public const string AdminstratorCaption = ProductNameFull + " Administrator";
        /// <summary>The caption of the installer.</summary>
        public const string InstallerCaption = ProductNameFull + " Installation";
        /// <summary>The assembly (and program) name of the administration program.</summary>
        public const string AdministratorAppName = "VideoOS.Transact.ClientAdmin";
        /// <summary>The assembly (and program) name of the tray manager.</summary>
        public const string TrayAppName = "VideoOS.Transact.Tray.Manager";
        /// <summary>The display name of the server's Windows service.</summary>
        public const string ServiceDisplayName = ProductNameFull + " Service";
        /// <summary>The description of the server's Windows service.</summary>
        public const string ServiceDescription = "Takes transaction lines from cash registers into the " + ProductNameFull + " database and serves them to clients.";
        /// <summary>The event log the product writes to and the tray's Log window reads.</summary>
        public const string EventLogName = ProductNameFull;
        /// <summary>The event source of the product's entries in its event log.</summary>
        public const string EventSourceName = ProductNameFull + " Log";
        /// <summary>The help file, next to the programs.</summary>
        public const string HelpFileName = ProductNameFull + ".chm";
        /// <summary>The product code that licence codes must carry.</summary>
        public const string ProductCode = "TRANSACT";
        /// <summary>The serial code that connection licence keys are checked against.</summary>
        public const string SerialCode = ProductCode;
        /// <summary>Whether connection licence keys are bound to the MAC address of the machine.</summary>
        public const bool CLCCheckStyle = true;
        /// <summary>Whether the administration program shows its splash window.</summary>
        public const bool ShowSplash = true;

        /// <summary>The icon of the product's windows.</summary>
        public static Icon TransactIcon
        {
            get { return _transactIcon ?? (_transactIcon = MakeIcon(PlaceholderColor)); }
        }

        /// <summary>The image of a computer in the tray's status list.</summary>
        public static Icon ComputerIcon { get { return MakeIcon(Color.SlateGray); } }
        /// <summary>The image of a source list in the tray's status list.</summary>
        public static Icon SourceListIcon { get { return MakeIcon(Color.Goldenrod); } }
        /// <summary>The image of a provider in the tray's status list.</summary>
        public static Icon ProviderIcon { get { return MakeIcon(Color.MediumPurple); } }
        /// <summary>The image of a running item in the tray's status list.</summary>
        public static Icon AcceptIcon { get { return MakeIcon(Color.ForestGreen); } }
        /// <summary>The image of a stopped item in the tray's status list.</summary>
        public static Icon CancelIcon { get { return MakeIcon(Color.Firebrick); } }

        /// <summary>The splash image of the administration program.</summary>
        public static Image SplashImage { get { return MakeSplash(string.Empty); } }
        /// <summary>The splash image of a trial installation.</summary>
        public static Image SplashImageTrial { get { return MakeSplash("Trial"); } }
        /// <summary>The splash image of a demonstration installation.</summary>
        public static Image SplashImageDemo { get { return MakeSplash("Demo"); } }

        // A 16x16 icon of one colour, written as an .ico file (32-bit pixels, empty mask).
        private static Icon MakeIcon(Color color)
        {
            const int size = 16;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            int imageBytes = 40 + size * size * 4 + size * 4;
            writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);
            writer.Write((byte)size); writer.Write((byte)size); writer.Write((short)0);
            writer.Write((short)1); writer.Write((short)32); writer.Write(imageBytes); writer.Write(6 + 16);
            writer.Write(40); writer.Write(size); writer.Write(size * 2); writer.Write((short)1); writer.Write((short)32);
            writer.Write(0); writer.Write(size * size * 4); writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
            for (int i = 0; i < size * size; i++)
                writer.Write(color.ToArgb());
            writer.Write(new byte[size * 4]);
            writer.Flush();
            stream.Position = 0;
            return new Icon(stream);
        }

        // A plain splash image (the size of the splash window) with the product name.
        private static Image MakeSplash(string mode)
        {
            Bitmap bitmap = new Bitmap(450, 220);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 24f))
            using (Brush brush = new SolidBrush(PlaceholderColor))
            {
                graphics.Clear(Color.White);
                graphics.DrawString((ProductNameFull + " " + mode).Trim(), font, brush, 20f, 80f);
            }
            return bitmap;
        }
    }
}
