/*
 * Holds the pieces of a WPF multi-binding for one dependency property of one element. Parallel
 * arrays of paths and sources give one child binding per pair, and a multi-value converter
 * combines their values. SetUpBinding attaches the multi-binding and RemoveBinding detaches it,
 * and the shorter constructors chain into the full one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class MultiBindingInfo : IBindingInfo
    {
        public FrameworkElement Target { get; set; }
        public DependencyProperty DP { get; set; }
        public IMultiValueConverter Converter { get; set; }
        public object Parameter { get; set; }
        public string[] Paths { get; set; }
        public object[] Sources { get; set; }
        public BindingMode BindingMode { get; set; }
        /// <summary>
        /// Leaves Paths and Sources null, so both must be assigned before SetUpBinding, which reads
        /// Paths.Length.
        /// </summary>
        public MultiBindingInfo(FrameworkElement target, DependencyProperty dp)
            : this(null, null, BindingMode.Default, target, dp, null, null)
        {
        }

        public MultiBindingInfo(String[] strPaths, object[] sources, BindingMode bindingMode, FrameworkElement target, DependencyProperty dp)
            : this(strPaths, sources, bindingMode, target, dp, null, null)
        {
        }

        public MultiBindingInfo(String[] strPaths, object[] sources, BindingMode bindingMode, FrameworkElement target, DependencyProperty dp, IMultiValueConverter converter)
            : this(strPaths, sources, bindingMode, target, dp, converter, null)
        {
        }

        public MultiBindingInfo(string[] strPaths, object[] sources, BindingMode bindingMode, FrameworkElement target, DependencyProperty dp, IMultiValueConverter converter, object parameter)
        {
            this.Paths = strPaths;
            this.Sources = sources;
            this.BindingMode = bindingMode;
            this.Target = target;
            this.DP = dp;
            this.Converter = converter;
            this.Parameter = parameter;
        }
        #region IBindingInfo Members

        /// <summary>
        /// Entry i of Paths and Sources forms child binding i, so Sources needs at least as many
        /// entries as Paths. For example, Paths {"A","B"} with Sources {s1,s2} gives the converter
        /// the values of s1.A and s2.B in that order.
        /// </summary>
        public void SetUpBinding()
        {
            MultiBinding multiBinding = new MultiBinding();
            List<Binding> bds = new List<Binding>();
            int len = this.Paths.Length;
            for (int i = 0; i < len; i++)
            {
                Binding binding = new Binding(this.Paths[i]);
                binding.Source = this.Sources[i];
                bds.Add(binding);
            }
            // Mode, parameter and converter are set on the MultiBinding itself. WPF refuses a
            // MultiBinding without a converter when it is attached, so Converter must be set by
            // then.
            multiBinding.Mode = this.BindingMode;
            multiBinding.ConverterParameter = this.Parameter;
            multiBinding.Converter = this.Converter;
            for (int i = 0; i < len; i++)
            {
                multiBinding.Bindings.Add(bds[i]);
            }
            this.Target.SetBinding(this.DP, multiBinding);
        }

        public void RemoveBinding()
        {
            BindingOperations.ClearBinding(this.Target, this.DP);
        }
        #endregion
    }
}
