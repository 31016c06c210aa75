/*
 * Options for generating a location PDF: the location and owner key, an output file name, the
 * requester's name and email, and a preformatted request time. Picture settings default to size
 * 350, resolution 1100 and quality 80.
 */
namespace BelbeLor.Core.Data.Models
{
    public class LocationPdfOptions
    {
        public string LocationId { get; set; }

        public string OwnerKey { get; set; }

        public string OutputFilename { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }
       
        public string RequestedDateTimeFormatted { get; set; }
        public int PicturePrintSize { get; set; } = 350;

        public int PicturePrintResolution { get; set; } = 1100;

        public int PictureQuality { get; set; } = 80;

        public string LocationName { get; set; }
    }
}
