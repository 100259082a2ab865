/*
 * A switch control subclass that adds nothing to Switch in this code.
 */
using Xamarin.Forms;

namespace PelnoTro
{
    public class MySwitch : Switch
    {
    }
}
