/*
 * Sends a project's registers to a reader on a worker thread while this dialog shows progress, and
 * closes with OK on success or Cancel on failure. Showing the form starts the worker. ThreadProc
 * connects, checks lock and authentication, then writes or erases each register through the
 * secure-element, version 1 or version 2 path the reader offers; it soft-resets if it can and
 * disconnects. The worker reports back through ShowProgress, OnError, OnSuccess and
 * OnPasswordRequired, which re-post themselves to the UI thread with BeginInvoke. When a password
 * is needed, the worker ends and the prompt starts a new worker on the still-open connection,
 * sharing the connected flag, password and failure count.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;

using VeldaNix.LibCs;

using MultiConf.Classes;

namespace MultiConf.Forms
{
	public partial class WriteToReaderForm : Form
	{
		public WriteToReaderForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		private Thread thread = null;
		private Reader reader;
		/// <summary>
		/// True between a successful Connect and the next disconnect; a worker started after a
		/// password prompt reads it to skip connecting again.
		/// </summary>
		private bool connected = false;
		private ProjectFile projectFile;
		/// <summary>
		/// Set on the UI thread by the Cancel button and read by the worker before each register,
		/// so it takes effect only between register writes, not during connect, authentication or
		/// reset.
		/// </summary>
		private bool cancelled = false;
		/// <summary>
		/// Counts failed authentications across all worker runs of this form; the third failure
		/// ends the transfer.
		/// </summary>
		private int failedPasswordCount = 0;
		/// <summary>
		/// Comes from Prepare or a prompt; null means none yet, which makes the worker ask for one
		/// when the reader requires authentication.
		/// </summary>
		private string userPassword = null;
		/// <summary>
		/// Becomes true once register writing starts and false again only after a successful soft
		/// reset. ReaderNeedReset therefore tells the caller whether the reader still has to be
		/// restarted for the settings to apply.
		/// </summary>
		private bool need_reset = false;
		
		/// <summary>
		/// A null text keeps the current label and a negative max keeps the current maximum, so the
		/// two-argument overload only moves the bar. The worker's positions run from 0 to 400,
		/// matching the maximum set when it connects.
		/// </summary>
		private void ShowProgress(String text, int position, int max)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ShowProgressCallback(this.ShowProgress), new object[] { text, position, max });
				return;
			}
			
			if (text != null)
				this.lbInfo.Text = text;
			
			if (max >= 0)
				this.progressBar.Maximum = max;
			
			this.progressBar.Value = position;
		}
		
		private delegate void ShowProgressCallback(String text, int position, int max);
		
		private void OnSuccess()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SuccessCallback(this.OnSuccess));
				return;
			}
			
			// Setting DialogResult before Close makes ShowDialog return OK to the caller.
			DialogResult = DialogResult.OK;
			Close();
		}
		
		private delegate void SuccessCallback();
		
		private void OnError(string msg)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ErrorCallback(this.OnError), new object[] { msg });
				return;
			}
			
			// Every failure ends here and the dialog returns Cancel; callers that may hold a
			// connection disconnect before calling it.
			MessageBox.Show(this, msg, T._("Failed to apply the new configuration to the reader"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			DialogResult = DialogResult.Cancel;
			Close();
		}
		
		private delegate void ErrorCallback(string msg);
		
		/// <summary>
		/// Runs on the UI thread after the worker has already returned. The connection is left
		/// open, so the new worker started on OK skips Connect; a cancel closes it. HID readers
		/// take a PIN, Iwm2Telnet readers a password; any other reader type throws here.
		/// </summary>
		private void OnPasswordRequired(string msg)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new PasswordRequiredCallback(this.OnPasswordRequired), new object[] { msg });
				return;
			}
			
			Logger.Trace("Password required");
			Logger.Trace("Prompt:" + msg);
			
			if (reader is ReaderHid)
			{
				EnterPinForm dlg = new EnterPinForm();
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					userPassword = dlg.GetPin();
					Logger.Trace("PIN entered");
					// Execute starts a fresh worker; connected is still true, so it goes straight
					// to the lock check and authenticates with the new value.
					Execute();
					return;
				}
				else
				{
					Logger.Trace("Cancelled (no PIN entered)");
					// A cancelled prompt closes the open connection and drops the password so it
					// is not reused.
					Disconnect();
					DialogResult = DialogResult.Cancel;
					userPassword = null;
					DialogResult = DialogResult.Cancel;
					Close();
					return;
				}
			}
			else if (reader is ReaderIwm2Telnet)
			{
				EnterPasswordForm dlg = new EnterPasswordForm();
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					userPassword = dlg.GetPassword();
					Logger.Trace("Password entered");
					Execute();
					return;
				}
				else
				{
					Logger.Trace("Cancelled (no password entered)");
					Disconnect();
					DialogResult = DialogResult.Cancel;
					userPassword = null;
					DialogResult = DialogResult.Cancel;
					Close();
					return;
				}
			}
			
			throw new Exception("Password input not supported by this device");
		}
		
		private delegate void PasswordRequiredCallback(string msg);
		
		private void ShowProgress(String text, int position)
		{
			ShowProgress(text, position, -1);
		}
		
		/// <summary>
		/// Must be called before the form is shown, because showing starts the worker that uses
		/// projectFile and reader. The project is also changed here by SetHiddenRegistersForExport
		/// before anything is written.
		/// </summary>
		public void Prepare(ProjectFile projectFile, ProjectFile.Mode mode, Reader reader, string deviceName, string userPassword = null)
		{
		    this.projectFile = projectFile;
		    this.reader = reader;
		    this.userPassword = userPassword;

		    this.lbReaderChannel.Text = ProjectFile.ModeToText_Title(mode);
		    this.lbReaderName.Text = deviceName;
            
            projectFile.SetHiddenRegistersForExport();
		}

        public bool ReaderNeedReset()
        {
            return need_reset;
        }
		
		/// <summary>
		/// Each call starts a new thread: first from the Shown event, later from a password prompt.
		/// By then the previous worker has nothing left to do but return.
		/// </summary>
		private bool Execute()
		{
			thread = new Thread(this.ThreadProc);
			thread.Start();
			return true;
		}
		
		/// <summary>
		/// Guarded by connected, so a second call does nothing; the worker's final disconnect skips
		/// this and clears the flag itself.
		/// </summary>
		private void Disconnect()
		{
			if (connected)
			{
				reader.Disconnect();
				connected = false;
			}
		}
		
		private void ThreadProc()
		{
			// Kept so the finished dialog can stay on screen for a minimum time at the end.
			DateTime start = DateTime.Now;
			
			Logger.Trace("WriteToReaderForm:executing procedure");
			
			// 
			// Connect to the reader
			// 
			if (!connected)
			{
				this.ShowProgress(T._("Establishing connection with the reader..."), 0, 400);
				
				// If connecting fails, connected stays false and nothing needs closing.
				if (!reader.Connect())
				{
					Logger.Trace("WriteToReaderForm:failed to connect to the device");
					OnError(T._("MultiConf has been unable to open a connection to the reader") + ".");
					return;
				}
				else
				{
					Logger.Trace("WriteToReaderForm:connected");
					connected = true;
				}
			}
			else
			{
				Logger.Trace("WriteToReaderForm:already connected");
			}
			
			// 
			// Check for locked device, or pin-protected device and request pin code
			// 
			if (reader.IsLocked())
			{
				Disconnect();
				OnError(T._("The device is locked") + ".");
				return;
			}
			
			// A run that has to ask for a password returns at once and the prompt starts a new
			// run. With a password present, three failed attempts across runs end the transfer;
			// fewer bring the prompt back with a retry message.
			if (reader.AuthenticationRequired())
			{
				Logger.Trace("Authentication required");
				
				if (null == userPassword)
				{					
					Logger.Trace("Prompt for password");
					OnPasswordRequired(T._("Enter device's password"));
					return;
				}
				else
				{					
					if (!reader.AuthenticateUser(userPassword))
					{
						Logger.Trace("Authentication failed");
						failedPasswordCount++;
						if (failedPasswordCount >= 3)
						{
							Disconnect();
							OnError(T._("Too many failed authentications, the device is locked") + ".");
							return;
						}
						else
						{
							OnPasswordRequired(T._("Invalid password") + ". " + T._("Please try again"));
							return;
						}
					}
					
					Logger.Trace("Authentication OK");
				}
			}
			
			// 
			// Write the registers
			// 

            need_reset = true;

			// need_reset was set before any register is touched, so a failure part way through
			// still reports that a restart is needed.
			Logger.Trace("WriteToReaderForm:writing the registers");
			ShowProgress(T._("Writing the registers"), 20);
			
			int index = 0;
			foreach (KeyValuePair<uint,Register> pair in projectFile.Registers)
			{
				if (cancelled)
				{
					Logger.Trace("WriteToReaderForm:operation cancelled");
					Disconnect();
					OnError(T._("The transfer has been cancelled by the operator") + ".");
					return;
				}

			    Register register = pair.Value;
            
                byte[] val_to_write = null;
            
				// Erase-default sends no data, write-default sends the default and write-value the
				// user's value; keep, protect and other states are skipped without moving the
				// progress bar.
				switch (register.WriteState)
				{
					case Register.RegisterWriteState.EraseDefault:
						Logger.Trace("Erasing register {0:X}", register.Address);
						val_to_write = null;
						break;
					case Register.RegisterWriteState.WriteDefault:
						Logger.Trace("Writing default value {0:X}={1}", register.Address, BinConvert.ToHex(register.Default));
						val_to_write = register.Default;
						break;
					case Register.RegisterWriteState.WriteValue:
						Logger.Trace("Writing user value into register {0:X}", register.Address);
						val_to_write = register.Value;
						break;

					default:
						Logger.Debug("Ignoring register {0:X}", register.Address);
						continue;
				}
				
				// A null or empty value both give zero length, and zero length means erase rather
				// than write on every path below.
				int len = (null == val_to_write) ? 0 : val_to_write.Length;
                    					
				// The first matching path wins: the secure element when the reader has one and the
				// register belongs to it, else version 1 registers, else version 2. A
				// secure-element register on a reader without one therefore goes down a register
				// path.
				if (reader.HasSamAv() && register.IsSecureElement)
				{
				    // 
				    // .. a key in a secure element
				    // 
				    if ((register.Address < 0x80000000) || (register.Address > 0x8000007F))
				    {
				        Disconnect();
				        OnError("Undefined secure element entry: " + register.AddressString);
				        return;
				    }
				    
				    if (0 == len)
				    {
				        Logger.Trace("Clear secure element entry " + register.AddressString);
				        if (!reader.ClearKeySecureElement((byte)(register.Address & 0xFF)))
				        {
				            Logger.Trace("WriteToReaderForm:failed to clear secure element entry " + register.AddressString);
				            Disconnect();
				            OnError(T._("Erase Secure Element entry {0} failed.", register.AddressString));
				            return;
				        }
				    }
				    else
				    {
				        Logger.Trace("Set secure element entry " + register.AddressString + "=" + BinConvert.ToHex(val_to_write));
				        if (!reader.LoadKeySecureElement((byte)(register.Address & 0xFF), val_to_write))
				        {
				            Logger.Trace("WriteToReaderForm:failed to write secure element entry " + register.AddressString);
				            Disconnect();
				            OnError(T._("Write Secure Element entry {0} failed.", register.AddressString));
				            return;
				        }
				    }
				    
				}
				else if (reader.HasRegister1())
				{
				    // 
				    // .. a register written with a version 1 protocol
				    // 
				    if (register.Address >= 0xFF)
				    {
				        Disconnect();
				        OnError(T._("Address {0} is not supported.", register.AddressString));
				        return;
				    }
				    
				    if (0 == len)
				    {
				        Logger.Trace("Erase register " + register.AddressString);
				        if (!reader.EraseRegister1((byte)register.Address))
				        {
				            Logger.Trace("WriteToReaderForm:failed to erase register " + register.AddressString);
				            Disconnect();
				            OnError(T._("Erase register {0} failed.", register.AddressString));
				            return;
				        }
				    }
				    else
				    {
				        Logger.Trace("Set register " + register.AddressString + "=" + BinConvert.ToHex(val_to_write));
				        if (!reader.WriteRegister1((byte)register.Address, val_to_write))
				        {
				            Logger.Trace("WriteToReaderForm:failed to write register " + register.AddressString);
				            Disconnect();
				            OnError(T._("Write register {0} failed.", register.AddressString));
				            return;
				        }
				    }
				}
				else if (reader.HasRegister2())
				{
				    // 
				    // .. a register written with a version 2 protocol
				    // 
				    if (register.Address > 0xFFFF)
				    {
				        Disconnect();
				        OnError("Undefined register address: " + register.AddressString);
				        return;
				    }

				    if (0 == len)
				    {
				        Logger.Trace("Erase register " + register.AddressString);
				        if (!reader.EraseRegister2((ushort)register.Address))
				        {
				            Logger.Trace("WriteToReaderForm:failed to erase register " + register.AddressString);
				            Disconnect();
				            OnError(T._("Erase register {0} failed.", register.AddressString));
				            return;
				        }
				    }
				    else
				    {
				        Logger.Trace("Set register " + register.AddressString + "=" + BinConvert.ToHex(val_to_write));
				        if (!reader.WriteRegister2((ushort)register.Address, val_to_write))
				        {
				            Logger.Trace("WriteToReaderForm:failed to write register " + register.AddressString);
				            Disconnect();
				            OnError(T._("Write register {0} failed.", register.AddressString));
				            return;
				        }
				    }
				}
				else
				{
				    // This register is only logged; the loop goes on and still counts it for the
				    // progress bar.
				    Logger.Error("The device doesn't support writing at address {0:X}", register.Address);
				}

				// With the cap, the 359th handled register reaches 379 and later ones leave the
				// bar there, below the 380 used for the reset step.
				index++;

				// Each handled register moves the bar one step on from 20, up to 379.
				ShowProgress(null, Math.Min(20 + index, 379));
			}
			
			// 
			// Ask for a device soft-restart to apply the new settings immediately
			// 
			if (reader.SupportsSoftReset())
			{
				// need_reset is cleared only when the reset succeeds; on readers without soft
				// reset it stays true for the caller to act on.
				ShowProgress(T._("Restarting the device to apply the new configuration"), 380);
				if (!reader.SoftReset())
				{
					Disconnect();
					OnError(T._("Failed to reset the reader") + ".");
					return;
				}
				need_reset = false;
			}
			
			// 
			// Disconnect from the reader
			// 
			ShowProgress(T._("Disconnecting from the device"), 390);
			Logger.Trace("WriteToReaderForm:disconnecting...");
			// connected is cleared before calling the reader directly, so any later Disconnect
			// call does nothing.
			connected = false;
			reader.Disconnect();
			ShowProgress(T._("Done!"), 400);
			Logger.Trace("WriteToReaderForm:done!");
			
			// 
			// Display the "done" form for 2s at least
			// 
			TimeSpan elapsed = (DateTime.Now - start);
			// For example, a transfer that took 500 ms sleeps another 1500 ms before closing, and
			// one over 2 s closes at once; the sleep runs on the worker, not the UI thread.
			if (elapsed.TotalMilliseconds < 2000)
			{
				Thread.Sleep((int) (2000 - elapsed.TotalMilliseconds));
			}
			
			// 
			// Return the result
			// 
			OnSuccess();
		}
		
		void BtnCancelClick(object sender, EventArgs e)
		{
			// Only sets a flag that the worker reads before its next register; the button is
			// disabled so it acts once.
			btnCancel.Enabled = false;
			cancelled = true;
		}
		
		void WriteToReaderFormShown(object sender, EventArgs e)
		{
			// Starting from Shown means the dialog is on screen before the worker posts its first
			// progress update.
			Execute();
		}
	}
}
