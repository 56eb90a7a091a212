using System;
using System.IO;
using System.Windows.Forms;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
	/// <summary>
	/// DirectoryTextBox this text box represents a custom textbox.
	/// </summary>
	internal class DirectoryTextBox : System.Windows.Forms.TextBox
	{
		/// <summary>
		/// set it to true if the changed event is enabled
		/// </summary>
		private bool _enableOnChanged;

		/// <summary>
		/// this string holds the previous saved pattern
		/// </summary>
		private string _patternSaved;

		/// <summary>
		/// this string contains the new current directory that was previously saved
		/// </summary>
		private string _currentDirectorySaved;

		/// <summary>
		/// the pattern is the new string that follows the last "\" character
		/// </summary>
		private string _pattern;				

		/// <summary>
		/// the current directory in which the actual pattern exists 
		/// </summary>
		private string _currentDirectory;

		/// <summary>
		/// this string contains all the previous directories that were editted
		/// </summary>
		private string _previousDirectories;

		/// <summary>
		/// Array of directories autocompleted
		/// </summary>
		private string[] _dirs;

		/// <summary>
		/// Array of files autocompleted
		/// </summary>
		private string[] _files;

		/// <summary>
		/// index of current directory
		/// </summary>
		private int _indexDirectory;

		/// <summary>
		/// index of current file
		/// </summary>
		private int _indexFile;

		/// <summary>
		/// the maximum length for the textbox
		/// </summary>
		private int _maxLength;
		
		/// <summary>
		/// the path of the actual text
		/// </summary>		
		internal string _actualPath;

		/// <summary>
		/// the characters of the actual path that the text shows as "..."
		/// </summary>
		private string _hiddenText;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="maxLength">the maximum length</param>
		internal DirectoryTextBox(int maxLength)
		{
			_maxLength = maxLength;
			_enableOnChanged = true;
			_pattern = "*";
			_currentDirectory = "";
		}

		/// <summary>
		/// this event indicates that the text in the textbox is changed
		/// </summary>
		/// <param name="e">event argument</param>
		protected override void OnTextChanged(EventArgs e)
		{
			if (!_enableOnChanged)
			{
				return;
			}
			string text = (null != _hiddenText && this.Text.StartsWith(_actualPath.Substring(0, 3) + "...", StringComparison.Ordinal)) ? this.Text.Remove(3, 3).Insert(3, _hiddenText) : this.Text;
			//
			// auto-completion is enabled when we remove the tab character
			//
			if(!this.Text.EndsWith("\t", StringComparison.Ordinal) && !this.Text.StartsWith("\t", StringComparison.Ordinal))
			{
				//
				// all the remaining characters after the last \ sign are considered autocompletion candidates
				//
				_pattern = text.Substring(text.LastIndexOf(Path.DirectorySeparatorChar)+1, text.Length - text.LastIndexOf(Path.DirectorySeparatorChar)-1) + "*";
				_currentDirectory = text.Substring(0, text.LastIndexOf(Path.DirectorySeparatorChar)+1);
				if (_pattern == null)
				{
					_pattern = "*";
				}

				_actualPath = text;
				FitTextToEditBox();
				base.OnTextChanged( e );
			}
			else
			{
				string tempDirectory;
				//
				// we found all the possible candidates (directories/files)
				//
				_enableOnChanged = false;

				if (_patternSaved != _pattern || _currentDirectorySaved != _currentDirectory)
				{
					try
					{
						tempDirectory=_currentDirectory;
						//we will search only for the last directory
						int index=0;
						if (-1 != (index=tempDirectory.LastIndexOf(';')))
						{
							_previousDirectories = tempDirectory.Substring(0,index+1);
							tempDirectory=tempDirectory.Substring(index+1);
						}
						else
						{
							_previousDirectories="";
						}

						//we found the new candidates, so we will search all the candidates corresponding to the new pattern
						_dirs = Directory.GetDirectories(tempDirectory,_pattern);
						_files = Directory.GetFiles(tempDirectory,_pattern);

						_patternSaved = _pattern;
						_currentDirectorySaved = _currentDirectory;
						//
						// reset the index to enumerate the candidates
						//
						_indexDirectory = 0;
						_indexFile = 0;
					}
					catch(DirectoryNotFoundException)
					{
						this.Text = this.Text.Trim('\t');
						this.AppendText("");
						_enableOnChanged = true;
						return;
					}
					catch(IOException)
					{
						this.Text = this.Text.Trim('\t');
						this.AppendText("");
						_enableOnChanged = true;
						return;
					}
					catch(ArgumentException)
					{
						this.Text = this.Text.Trim('\t');
						this.AppendText("");
						_enableOnChanged = true;
						return;
					}
					catch(UnauthorizedAccessException)
					{
						this.Text = this.Text.Trim('\t');
						this.AppendText("");
						_enableOnChanged = true;
						return;
					}
				}

				//
				// in this case we have already enumerated all candidates, so we will reset
				// and start again
				//

				if (_indexFile == _files.Length && _indexDirectory == _dirs.Length)
				{
					_indexDirectory = 0;
					_indexFile = 0;
				}
                
				if (_indexDirectory < _dirs.Length)
				{
					// we have some more directories to autocomplete
					this.Text=_previousDirectories;
					this.AppendText(_dirs[_indexDirectory]);
					_indexDirectory++;
				}
				else if (_indexFile < _files.Length)
				{
					// we have some more files to autocomplete
					this.Text=_previousDirectories;
					this.AppendText(_files[_indexFile]);
					_indexFile++;
				}
				else
				{
					// there is no more possible candidates
					// start enumerating again
					this.Text = text.Trim('\t');
					this.AppendText("");
				}

				_actualPath = this.Text;
				FitTextToEditBox();
				_enableOnChanged = true;
				base.OnTextChanged( e );
			}
		}

		/// <summary>
		/// this function is used to enable a maximum string length can be
		/// shown in the editbox. Since string can be long, we only show the
		/// beginning and the end of the string separated by ...
		/// </summary>
		internal void FitTextToEditBox()
		{
			string temp;
			temp = _actualPath;
			_hiddenText = null;
			//
			// check if the string is longer than the maximum string length
			//
			if (temp.Length > _maxLength)
			{
				//compute the characters to remove from the beginning
				int charactersToRemove = temp.Length-_maxLength+3;
				for(int i=charactersToRemove;i<temp.Length;i++)
				{
					if (temp[i] == Path.DirectorySeparatorChar)
					{
						//remove all the characters starting from the 4th one
						charactersToRemove=i-3;
						break;
					}
				}
				_hiddenText = temp.Substring(3, charactersToRemove);
				temp=temp.Remove(3,charactersToRemove);
				temp = temp.Insert(3, "...");
				_enableOnChanged = false;
				this.Text = temp;
				this.AppendText("");
				_enableOnChanged = true;
			}
		}
	}
}
