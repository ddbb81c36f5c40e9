using SQLite;

namespace Seltarel.Base.Models
{
    public class Theater
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string FullAddress { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string OrganizationId { get; set; }
    }
}
