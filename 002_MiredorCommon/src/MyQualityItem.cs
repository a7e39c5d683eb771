/*
 * Holds one integer quality value that callers read and write through a property, with no range
 * check or locking.
 */
namespace Miredor.Common
{
    public class MyQualityItem
    {
        private int quality;
        public int Quality
        {
            get
            {
                int result = this.quality;
                return result;
            }
            set
            {
                this.quality = value;
            }
        }
        public MyQualityItem()
        {
        }
    }
}
