namespace Seltarel.Base.Models
{
    public class GalleryImage
    {
        public string ImageUrl { get; set; }
    }
}
