using SQLite;

namespace Seltarel.Base.Models
{
    /// <summary>
    /// A local group; ImageGallery holds its gallery's image URLs separated by semicolons.
    /// </summary>
    public class Organization
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string CityAndCP { get; set; }
        public string Phone { get; set; }
        public string Site { get; set; }
        public string Mail { get; set; }
        public string Facebook { get; set; }
        public string Twitter { get; set; }
        public string Youtube { get; set; }
        public string Instagram { get; set; }
        public string ImageGallery { get; set; }
    }
}
