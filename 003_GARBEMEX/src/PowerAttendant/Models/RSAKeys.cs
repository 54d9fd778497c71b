namespace PowerAttendant.Models
{
    /// <summary>
    /// An RSA key pair kept by name, as XML key strings.
    /// </summary>
    public class RSAKeys
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? Pri { get; set; }
        public string? Pub { get; set; }
        public int Size { get; set; }
    }
}
