/*
 * Integer 3D point whose ToString joins x, y and z with commas in the current culture, so (1, 2,
 * 3) gives "1,2,3".
 */
namespace DravoTec.WinForms.Internal
{
    public struct Point3D
    {
        public int x;
        public int y;
        public int z;
        public Point3D(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0},{1},{2}", new object[] { this.x, this.y, this.z });
        }
    }
}
