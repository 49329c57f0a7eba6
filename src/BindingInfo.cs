/*
 * Holds the pieces of one WPF data binding (path, source, mode, converter and converter parameter)
 * for one dependency property of one element. SetUpBinding attaches the binding and RemoveBinding
 * detaches it. The shorter constructors chain into the full one and fill the missing pieces with
 * null or the default mode.
 */
using System.Windows;
using System.Windows.Data;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class BindingInfo : IBindingInfo
    {
        public FrameworkElement Target { get; set; }
        public DependencyProperty DP { get; set; }
        public IValueConverter Converter { get; set; }
        public object Parameter { get; set; }
        public string Path { get; set; }
        public object Source { get; set; }
        public BindingMode BindingMode { get; set; }
        /// <summary>
        /// Path is left empty, and an empty path binds the target to the source object as a whole
        /// rather than to one of its properties.
        /// </summary>
        public BindingInfo(FrameworkElement target, DependencyProperty dp)
            : this(string.Empty, null, BindingMode.Default, target, dp, null, null)
        {
        }

        public BindingInfo(string strPath, object source, BindingMode bindingMode, FrameworkElement target, DependencyProperty dp)
            : this(strPath, source, bindingMode, target, dp, null, null)
        {
        }

        public BindingInfo(string strPath, object source, BindingMode bindingMode, FrameworkElement target, DependencyProperty dp, IValueConverter converter)
            : this(strPath, source, bindingMode, target, dp, converter, null)
        {
        }

        public BindingInfo(string strPath, object source, BindingMode bindingMode, FrameworkElement target, DependencyProperty dp, IValueConverter converter, object parameter)
        {
            this.Path = strPath;
            this.Source = source;
            this.BindingMode = bindingMode;
            this.Target = target;
            this.DP = dp;
            this.Converter = converter;
            this.Parameter = parameter;
        }

        #region IBindingInfo Members
        /// <summary>
        /// Builds a new Binding from the current property values on every call, so property changes
        /// made after construction take effect the next time this runs.
        /// </summary>
        public void SetUpBinding()
        {
            Binding binding = new Binding(this.Path);
            binding.Source = this.Source;
            binding.Mode = this.BindingMode;
            binding.ConverterParameter = this.Parameter;
            binding.Converter = this.Converter;
            this.Target.SetBinding(this.DP, binding);
        }

        /// <summary>
        /// Clears whatever binding is on DP of Target, not only one set by this object; the
        /// property then falls back to its unbound value.
        /// </summary>
        public void RemoveBinding()
        {
            BindingOperations.ClearBinding(this.Target, this.DP);
        }
        #endregion
    }
}
