using SQLite;

namespace Seltarel.Base.Models
{
    /// <summary>
    /// A show as the portal lists it; sessions, theaters and organizations point at it by ShowId.
    /// </summary>
    public class Show
    {
        [PrimaryKey]
        public string ShowId { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Description { get; set; }
        public string Genres { get; set; }
        public string Ages { get; set; }
        public int Length { get; set; }
        public string ShowImageUrl { get; set; }
        public string ReferenceCode { get; set; }
        public string OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string TheaterName { get; set; }
        public string TheaterFullAddress { get; set; }
    }
}
