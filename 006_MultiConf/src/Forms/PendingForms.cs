using System;
using System.Windows.Forms;

using MultiConf.Classes;

namespace MultiConf.Forms
{
	/// <summary>
	/// Downloads and unpacks a newer configuration package (the update job fills it in).
	/// </summary>
	public class UpdateConfigurationForm : Form
	{
		public UpdateConfigurationForm(string newConfigurationZipName)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Tests the project's templates on a card in a PC/SC reader (the test-templates job fills it in).
	/// </summary>
	public class TestTemplateForm : Form
	{
		public TestTemplateForm(string pcscReaderName, Registers registers)
		{
			throw new NotImplementedException();
		}
	}
}

namespace MultiConf.Wizards
{
	/// <summary>
	/// Writes or erases a NortaVex card (the NortaVex card job fills it in).
	/// </summary>
	public static class WizardNortaVex
	{
		public static void RunWrite(Form owner, ProjectFile projectFile)
		{
			throw new NotImplementedException();
		}

		public static void RunErase(Form owner, ProjectFile projectFile)
		{
			throw new NotImplementedException();
		}
	}
}
