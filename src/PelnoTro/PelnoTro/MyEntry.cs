/*
 * An entry control subclass that adds nothing to Entry in this code.
 */
using Xamarin.Forms;

namespace PelnoTro
{
    public class MyEntry : Entry
    {
    }
}
