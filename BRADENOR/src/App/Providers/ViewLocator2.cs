/*
 * Turns a view-model object into a control by rewriting its full type name and instantiating the
 * type found under the new name.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using System;
using App.Localization2;
using BRADENOR.ViewModels;

namespace App.Providers {
    public class ViewLocator2 : Avalonia.Controls.Templates.IDataTemplate, Avalonia.Controls.Templates.ITemplate<object, Avalonia.Controls.Control> {
        public bool SupportsRecycling => false;

        public Control Build(object a) {
            string viewTypeName = a.GetType().FullName.Replace(StringTable.ViewModelText(), StringTable.ViewText());
            // Without an assembly-qualified name, only the calling assembly and the core library
            // are searched.
            Type viewType = Type.GetType(viewTypeName);
            if (viewType != null) {
                // The view type needs a parameterless constructor.
                Control? view = ((Control)Activator.CreateInstance(viewType, new object[0])!);
                return view;
            }
            else {
                return new TextBlock { Text = StringTable.NotFoundText() + viewTypeName };
            }
        }

        public bool Match(object a) {
            // Only ViewModelBase instances reach Build.
            return a is ViewModelBase;
        }
    }
}
