using System;
using System.Drawing;

namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Extends <see cref="ExportImage"/> to contain a file name template in the <see cref="FileNameTemplate"/>, or <see cref="FileName"/>, properties.
    /// </summary>
    public class ExportImageTemplate : ExportImage
    {
        /// <summary>
        /// Never null or whitespace once constructed, because the constructor writes through the
        /// validating setter.
        /// </summary>
        private string _fileNameTemplate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportImageTemplate"/> class.
        /// </summary>
        /// <param name="fileNameTemplate">The <see cref="FileName"/> for the image.</param>
        public ExportImageTemplate(string fileNameTemplate)
        {
            // Goes through the validating setter, so a blank template throws ArgumentException
            // before any other default is set.
            FileNameTemplate = fileNameTemplate;
            // Defaults: no margins, a border around the printable area, and a white background.
            IncludeMargins = false;
            IncludeBorder = true;
            BackgroundColor = Color.White;
        }

        /// <summary>
        /// Gets or sets the template for the filename of the exported image. Inherited <see cref="FileName"/> performs the same action.
        /// </summary>
        /// <exception cref="ArgumentException">FileName must not be empty or null.</exception>
        public string FileNameTemplate 
        {
            get { return _fileNameTemplate; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("The export image file name template must be defined, and can not be empty or null.");
                }
                _fileNameTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the template for the filename of the exported image. Property <see cref="FileName"/> performs the same action. This is a helper property to set inherited <see cref="ExportImage.FileName"/> to a state where this may not be changed.
        /// </summary>
        public new string FileName
        {
            // This hides ExportImage.FileName rather than overriding it. Code that holds the
            // object as an ExportImage reaches the base property, not this one.
            get { return FileNameTemplate; }
            set
            {
                // Same blank check as FileNameTemplate, but with its own message, so the exception
                // names the property the caller actually used.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("The export image file name must be defined, and can not be empty or null.");
                }
                FileNameTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the margins along the outside of the document will be included in the image file output or not. If set to true, the result image will have a width of Double Margin + width of a page.
        /// </summary>
        public bool IncludeMargins {get; set;}

        /// <summary>
        /// Gets or sets a value indicating whether a border will be exported along a printable area, or a rectangle around the margins if <see cref="IncludeMargins"/> is also set to true, or not. If set to true, this will draw a rectangual border.
        /// </summary>
        public bool IncludeBorder { get; set; }

        /// <summary>
        /// Gets or sets the background color for the print preview image.
        /// </summary>
        public Color BackgroundColor { get; set; }
    }
}
