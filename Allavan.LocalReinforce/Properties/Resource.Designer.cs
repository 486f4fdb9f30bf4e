namespace Allavan.LocalReinforce.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// 强类型资源类，读取 Resource.resx 中的图片。
    /// </summary>
    internal class Resource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Allavan.LocalReinforce.Properties.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap AboutBanner
        {
            get { return (Bitmap)ResourceManager.GetObject("AboutBanner"); }
        }

        internal static Bitmap Logo
        {
            get { return (Bitmap)ResourceManager.GetObject("Logo"); }
        }
    }
}
