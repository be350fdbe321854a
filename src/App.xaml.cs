using System.Windows;

namespace CS2_Lights
{
    public partial class App : Application
    {
      
    }
}
