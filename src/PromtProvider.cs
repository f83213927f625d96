/*
 * Supplies a fixed prompt text: every context reports that the prompt applies, and the same text
 * is returned for any culture.
 */
using System.ComponentModel;
using System.Globalization;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.DataBinding;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class PromtProvider : IPromptTextServiceProvider
	{
		// Methods
		public object GetPromptText(ITypeDescriptorContext typdeDescriptorContext, CultureInfo cultureInfo)
		{
			return new MultiLanguageString("< Select device and drive axis >");
		}

		public bool IsPromptText(ITypeDescriptorContext typdeDescriptorContext)
		{
			return true;
		}
	}
}
