/*
 * Declares a Picker subclass that adds no behavior, and an interface for playing MP3 or WAV files
 * by name.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace PelnoTro
{
	public class MyPicker : Picker
	{
		public MyPicker() : base()
		{
		}
	}


	public interface IAudio 
	{
		bool PlayMp3File (string fileName);
		bool PlayWavFile (string fileName);
	}

	
}
