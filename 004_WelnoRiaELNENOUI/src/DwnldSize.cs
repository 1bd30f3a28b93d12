/*
 * Holds the prg, all_map and dif_map download sizes, and adds two instances field by field so
 * totals can be summed.
 */
namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// ダウンロードするサイズ
    /// </summary>
    internal class DwnldSize
    {
        public ulong prg;
        public ulong all_map;
        public ulong dif_map;

        public DwnldSize()
        {
            this.prg = 0;
            this.all_map = 0;
            this.dif_map = 0;
        }

        public DwnldSize(ulong prg, ulong all_map, ulong dif_map)
        {
            this.prg = prg;
            this.all_map = all_map;
            this.dif_map = dif_map;
        }

        public static DwnldSize operator +(DwnldSize x, DwnldSize y)
        {
            // Returns a new instance and leaves both operands unchanged.
            return new DwnldSize(x.prg + y.prg, x.all_map + y.all_map, x.dif_map + y.dif_map);
        }
    }
}
