namespace PELRAFEN.DTOs
{
    /// <summary>
    /// A landing banner; PlanId is empty when the banner leads to no plan.
    /// </summary>
    public class BannerDTO
    {
        public Guid BannerId { get; set; }
        public string ImagenUrl { get; set; }
        public string Descripcion { get; set; }
        public Guid? PlanId { get; set; }
    }
}
