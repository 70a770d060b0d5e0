using System;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Represents a request to export a document to an image file
    /// </summary>
    public class ExportImage
    {
        /// <summary>
        /// Builds a default export image
        /// </summary>
        internal ExportImage()
        {
            // The parameterless constructor never assigns FileName, so it stays null and bypasses
            // the setter's non-empty check.
            ImageType = ExportImageType.JPEG;
            ColorDepth = ExportColorDepth.ColorDepth24bit;
        }

        /// <summary>
        /// Constructs a new ExportImage request with the supplied file name and default options
        /// </summary>
        /// <param name="fileName"></param>
        public ExportImage(string fileName)
        {
            // This goes through the FileName setter, so a null, empty or whitespace name throws
            // ArgumentException before any other option is set.
            FileName = fileName;
            ImageType = ExportImageType.JPEG;
            ColorDepth = ExportColorDepth.ColorDepth24bit;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source"></param>
        internal ExportImage(ExportImage source)
        {
            // This uses the FileName setter, so copying a source whose FileName was never assigned
            // throws ArgumentException.
            FileName = source.FileName;
            ImageType = source.ImageType;
            ColorDepth = source.ColorDepth;
            // The source's resolution is never null, because the field has a default and the
            // setter replaces null. The setter then stores its own copy, so the two requests never
            // share a Resolution instance.
            ImageResolution = new Resolution(source.ImageResolution);
        }

        /// <summary>
        /// Gets or sets the name of the file that this image will export to.  If no extension position was supplied, then the system attempts to locate a matching file extension
        /// for the selected ImageType.  This setting is mandatory.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("The export image file name must be defined, and can not be empty or null.");
                }

                _fileName = value;
            }
        }

        /// <summary>
        /// The image type of this export request
        /// </summary>
        public ExportImageType ImageType { get; set; }

        /// <summary>
        /// The depth of color in the output image file
        /// </summary>
        public ExportColorDepth ColorDepth { get; set; }

        /// <summary>
        /// The resolution of the output image file
        /// </summary>
        public Resolution ImageResolution
        {
            get { return _imageResolution; }
            set
            {
                // Null is not stored. It resets to 72 DPI, so the getter never returns null.
                if (value == null)
                {
                    _imageResolution = new Resolution(72);
                    return;
                }

                // A copy is stored rather than the caller's instance. Together with the private
                // setters on Resolution, later use of the passed object cannot change this
                // request.
                _imageResolution = new Resolution(value);
            }
        }

        private string _fileName;
        /// <summary>
        /// This default of 72 DPI, width 0 and height 0 applies until ImageResolution is set.
        /// </summary>
        private Resolution _imageResolution = new Resolution(72);

        /// <summary>
        /// Encapsulates the resolution of the supplied image
        /// </summary>
        public class Resolution
        {
            /// <summary>
            /// Constructs a resolution object with the supplied dots per inch
            /// </summary>
            /// <param name="dpi"></param>
            public Resolution(int dpi)
            {
                // Each constructor sets only one way of sizing, and the other values stay 0.
                // ImageResolutionSource is left at its default, which is Screen because it is the
                // first enum member.
                DPI = dpi;
                Height = 0;
                Width = 0;
            }

            /// <summary>
            /// copy constructor
            /// </summary>
            /// <param name="source"></param>
            internal Resolution(Resolution source)
            {
                // The source is copied as well, so a copy of a printer-based resolution stays
                // Printer.
                DPI = source.DPI;
                Height = source.Height;
                Width = source.Width;
                ImageResolutionSource = source.ImageResolutionSource;
            }

            /// <summary>
            /// Constructs a new object with the supplied height and width
            /// </summary>
            public Resolution(int width, int height)
            {
                // For a pixel-sized resolution DPI is 0, and ImageResolutionSource keeps its
                // default of Screen.
                Width = width;
                Height = height;
                DPI = 0;
            }

            public Resolution(ResolutionSource source)
            {
                // For a source-based resolution DPI, width and height are all 0.
                ImageResolutionSource = source;
                DPI = 0;
                Height = 0;
                Width = 0;
            }

            /// <summary>
            /// The resolution of the output image in terms of its height
            /// </summary>
            public int Height { get; private set; }

            /// <summary>
            /// The resolution of the output image in terms of its width
            /// </summary>
            public int Width { get; private set; }

            /// <summary>
            /// The resolution of the output image in terms of DPI (Dots per inch)
            /// </summary>
            public int DPI { get; private set; }

            /// <summary>
            /// Sets the source of the resolution, whether from screen or printer
            /// </summary>
            public ResolutionSource ImageResolutionSource { get; private set; }

            /// <summary>
            /// This maps to the service contract type. DPI, height and width are copied unchanged,
            /// including zeros.
            /// </summary>
            internal Seagull.Services.PrintScheduler.Contracts.ResolutionProperties ConvertToResolutionProperties()
            {
                Seagull.Services.PrintScheduler.Contracts.ResolutionProperties res = new Seagull.Services.PrintScheduler.Contracts.ResolutionProperties();

                res.DPI = this.DPI;
                res.Height = this.Height;
                res.Width = this.Width;

                // There is no default branch. An ImageResolutionSource outside the two members
                // leaves res.ImageResolution unassigned by this method.
                switch (this.ImageResolutionSource)
                {
                    case ResolutionSource.Screen:
                        res.ImageResolution = Seagull.Services.PrintScheduler.Contracts.ImageResolution.Screen;
                        break;

                    case ResolutionSource.Printer:
                        res.ImageResolution = Seagull.Services.PrintScheduler.Contracts.ImageResolution.Printer;
                        break;
                }

                return res;
            }

            /// <summary>
            /// Sets the source of the resolution, whether from screen or printer
            /// </summary>
            public enum ResolutionSource
            {
                /// <summary>
                /// Dots per inch are calulcated as being from a screen resolution
                /// </summary>
                Screen,

                /// <summary>
                /// Dots per inch are calculated as being from a printer resolution 
                /// </summary>
                Printer
            }
        }

        /// <summary>
        /// Supported image types BarTender can export to
        /// </summary>
        public enum ExportImageType
        {
            /// <summary>
            /// Joint Photographc Experts Group
            /// </summary>
            JPEG = 0,

            /// <summary>
            /// Tagged Image File Format
            /// </summary>
            TIFF = 1,

            /// <summary>
            /// Graphics Interchange Format
            /// </summary>
            GIF = 2,

            /// <summary>
            /// Portable Network Graphics
            /// </summary>
            PNG = 3,

            /// <summary>
            /// Adobe Photoshop
            /// </summary>
            PSD = 4,

            /// <summary>
            /// Corel Draw Clip Art
            /// </summary>
            CLP = 5,

            /// <summary>
            /// Dr Halo CUT Files
            /// </summary>
            CUT = 6,

            /// <summary>
            /// Enhanced metafile
            /// </summary>
            EMF = 8,

            /// <summary>
            /// Encapsulated PostScript
            /// </summary>
            EPS = 9,

            /// <summary>
            /// Appligent AccuRead OCR
            /// </summary>
            EXF = 10,

            /// <summary>
            /// FLIC animation files
            /// </summary>
            FLC = 11,

            /// <summary>
            /// FlashPix
            /// </summary>
            FPX = 12,

            /// <summary>
            /// Midas images
            /// </summary>
            IMG = 13,

            /// <summary>
            /// Amiga Illustration for Windows 3.1
            /// </summary>
            IFF = 14,

            /// <summary>
            /// Quick compressed image file
            /// </summary>
            CMP = 15,

            /// <summary>
            /// Kodak Cineon Image File
            /// </summary>
            CIN = 16,

            /// <summary>
            /// Microsoft Fax
            /// </summary>
            AWD = 17,

            /// <summary>
            /// Microsoft Paint 1.0
            /// </summary>
            MSP = 18,

            /// <summary>
            /// Windows Paintbrush and ZSoft Paintbrush
            /// </summary>
            PCX = 19,

            /// <summary>
            /// PaintShop Pro
            /// </summary>
            PSP = 20,

            /// <summary>
            /// Portable Bitmap
            /// </summary>
            PBM = 21,

            /// <summary>
            /// Portable Graymap
            /// </summary>
            PGM = 22,

            /// <summary>
            /// Portable Pixelmap
            /// </summary>
            PPM = 23,

            /// <summary>
            /// Scitex Continuous Tone Picture
            /// </summary>
            SCT = 24,

            /// <summary>
            /// Silicon Graphics Image
            /// </summary>
            SGI = 25,

            /// <summary>
            /// Flexible Image Transport System
            /// </summary>
            SFF = 26,

            /// <summary>
            /// SUN Raster Image
            /// </summary>
            RAS = 27,

            /// <summary>
            /// Targa
            /// </summary>
            TGA = 28,

            /// <summary>
            /// Window and OS/2 devices independent bit maps
            /// </summary>
            BMP = 29,

            /// <summary>
            /// WordPerfect Graphics
            /// </summary>
            WFX = 30,

            /// <summary>
            /// Microsoft MetaFile
            /// </summary>
            WMF = 31,

            /// <summary>
            /// WordPerfect Graphics Metafile
            /// </summary>
            WPG = 32,

            /// <summary>
            /// X-Windows Dump
            /// </summary>
            XWD = 33,

            /// <summary>
            /// X-Windows Bitmap Graphic
            /// </summary>
            XBM = 34
        }

        /// <summary>
        /// Defines how many colors will be available in the exported image
        /// </summary>
        public enum ExportColorDepth
        {
            /// <summary>
            /// Black and White image
            /// </summary>
            Mono = 0,

            /// <summary>
            /// 16 color image
            /// </summary>
            ColorDepth16 = 1,

            /// <summary>
            /// 256 color image
            /// </summary>
            ColorDepth256 = 2,

            /// <summary>
            /// True color image
            /// </summary>
            ColorDepth24bit = 4
        }
    }
}
