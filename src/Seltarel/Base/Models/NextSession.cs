using System;

namespace Seltarel.Base.Models
{
    /// <summary>
    /// A row of the portal's upcoming-session feed, with the show and organization names joined in.
    /// </summary>
    public class NextSession
    {
        public string SessionId { get; set; }
        public string ShowId { get; set; }
        public string ShowName { get; set; }
        public string ShowImageUrl { get; set; }
        public string ShowCompany { get; set; }
        public string OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
    }
}
