/*
 * Builds and clears WPF data bindings from a BindingInfo: its path, source, mode, converter and
 * parameter are copied into a new Binding that is set on the target's dependency property.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Cyrofen.FensaVik.MediaImporter
{
	public class BindingHelper
	{
		public static void SetUpBinding(BindingInfo bindingInfo)
		{
			Binding b = new Binding(bindingInfo.Path);
			b.Source = bindingInfo.Source;
			b.Mode = bindingInfo.BindingMode;
			b.Converter = bindingInfo.Converter;
			b.ConverterParameter = bindingInfo.Parameter;
			bindingInfo.Target.SetBinding(bindingInfo.DP, b);
		}

		public static void RemoveBinding(BindingInfo bindingInfo)
		{
			// Clears whatever binding is on that target property, matched by target and property
			// alone.
			BindingOperations.ClearBinding(bindingInfo.Target, bindingInfo.DP);
		}
	}
}
