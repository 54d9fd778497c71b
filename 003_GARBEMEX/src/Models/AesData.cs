/*
 * Entity storing one AES key and IV as raw bytes.
 */
namespace GARBEMEX.Models
{
    public class AesData
    {
        public int AesDataId { get; set; }
        public byte[] Key { get; set; }
        public byte[] Iv { get; set; }
    }
}
