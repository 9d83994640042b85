/*
 * Holds one crawl step: a script text, a validator, and an optional retrieve command that picks
 * which HTML of a WebBrowser page is returned. The RetrieveCommand setter records a type code (1
 * for string, 2 for StringRetrievalOption, 0 otherwise) that Retrieve and SaveToStream branch on.
 * The stream constructor reads the fields back in the order SaveToStream writes them.
 */
using System.IO;
using System.Windows.Forms;

namespace System.Net.Download
{
	public class WebCrawlerCommand
	{
		public bool Enabled { get; set; }

		public string ScriptText { get; set; }

		public string Retrieve(WebBrowser browser)
		{
			// No command returns the whole body HTML; a command of another type, or a string
			// without the "@ByID" prefix, returns null.
			if (this.RetrieveCommand == null) { return browser.Document.Body.InnerHtml; }
			string result = null;

			if (_retrieveCommandType == 1)
			{
				string command = this._retrieveCommand as string;
				if (command.StartsWith("@ByID"))
				{
					// Substring(5) removes the five character "@ByID" prefix before trimming the
					// element id. An id not in the page gives null.
					result = browser.Document.All[command.Substring(5).Trim()]?.InnerHtml;
				}
			}
			else if (_retrieveCommandType == 2)
			{
				result = StringEx.RetrieveFirst(
					browser.Document.Body.InnerHtml,
					this.RetrieveCommand as StringRetrievalOption)
					.GetText(true);
			}

			return result;
		}

		public ITextChecker Validator { get; set; }

		public int ID { get; set; }

		private object _retrieveCommand;
		private byte _retrieveCommandType;
		public object RetrieveCommand 
		{
			get { return this._retrieveCommand; } 
			set
			{ 
				this._retrieveCommand = value;
				// The match is on the exact type, so a subclass of StringRetrievalOption gets code
				// 0.
				var type = this._retrieveCommand == null ? null : this._retrieveCommand.GetType();
				if (type == typeof(string)) { this._retrieveCommandType = 1; }
				else if (type == typeof(StringRetrievalOption)) { this._retrieveCommandType = 2; }
				else { this._retrieveCommandType = 0; }
			}
		}

		public void SaveToStream(IO.Stream stream)
		{
			stream.WriteByte(Convert.ToByte(this.Enabled));
			stream.WriteString(this.ScriptText);
			stream.WriteTextValidator(this.Validator, true);

			// The code byte comes before the command so the reader knows what follows; code 0
			// writes nothing more.
			stream.WriteByte(this._retrieveCommandType);
			if(_retrieveCommandType == 1)
			{
				string command = this._retrieveCommand as string;
				stream.WriteString(command);
				return;
			}
			if(_retrieveCommandType == 2)
			{
				StringRetrievalOption option = this.RetrieveCommand as StringRetrievalOption;
				stream.WriteStringRetrieveOption(option, true);
				return;
			}
		}

		public WebCrawlerCommand(IO.Stream stream)
		{
			this.Enabled = stream.ReadBoolean();
			this.ScriptText = stream.ReadString(true);
			this.Validator = stream.ReadTextValidator(true);
			
			// Any byte other than 0 or 1, including the -1 that ReadByte returns at end of stream,
			// is read as a StringRetrievalOption.
			var type = stream.ReadByte();
			if (type == 0)
			{
				this.RetrieveCommand = null;
				return;
			}
			if (type == 1)
			{
				this.RetrieveCommand = stream.ReadString(true);
				return;
			}
			this.RetrieveCommand = stream.ReadStringRetrieveOption(true);
		}

		public WebCrawlerCommand() { }
	}
}
