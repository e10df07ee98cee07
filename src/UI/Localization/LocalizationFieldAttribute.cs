/*
 * Marks a field with the language its value is written in, so reflection can map each language to
 * the field that holds its translation.
 */
using System;
using UnityEngine;
namespace UI.Localization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizationFieldAttribute : Attribute
    {
        public SystemLanguage SystemLanguage;

        public LocalizationFieldAttribute(SystemLanguage systemLanguage)
        {
            this.SystemLanguage = systemLanguage;
        }
    }
}
