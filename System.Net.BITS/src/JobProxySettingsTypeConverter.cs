/*
 * Converts JobProxySettings values for designers and code serialization. To a string it uses the
 * value's ToString, and to an InstanceDescriptor it picks a constructor. From a string it parses
 * the form usage:list;bypass back into a new settings object.
 */
#region Namespace
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
#endregion

namespace System.Net.BITS
{
	internal class JobProxySettingsTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return (destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor)) ? true : base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return (value != null) ? value.ToString() : string.Empty;
			}
			else if (destinationType == typeof(InstanceDescriptor))
			{
				if (value is JobProxySettings)
				{
					object[] parameters;
					ConstructorInfo constructor;

					JobProxySettings settings = (JobProxySettings)value;

					// Settings equal to a new default instance are described by the parameterless
					// constructor, so generated code passes no arguments.
					if (settings == new JobProxySettings())
					{
						constructor = typeof(JobProxySettings).GetConstructor(Type.EmptyTypes);
						parameters = null;
					}
					else
					{
						// The argument array below must follow this constructor's parameter order:
						// usage, proxy list, bypass list.
						constructor = typeof(JobProxySettings).GetConstructor(
							new Type[] { typeof(ProxyUsage), typeof(string), typeof(string) });

						parameters = new object[] { settings.ProxyUsage, settings.ProxyList, settings.ProxyBypassList };
					}

					return new InstanceDescriptor(constructor, parameters);
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(string)) ? true : base.CanConvertFrom(context, sourceType);
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			if (value.GetType() == typeof(string))
			{
				string val = value as string;

				// An empty string gives default settings instead of a parse error.
				if (val == null || val == string.Empty)
					return new JobProxySettings();

				// The list group is greedy, so the last semicolon splits list from bypass:
				// 'U:a;b;c' gives usage 'U', list 'a;b', bypass 'c'. Matching is limited to one
				// second.
				Regex regex = new Regex(@"^(?<usage>\w+):(?<list>.*);(?<bypass>.*)$", RegexOptions.None, new TimeSpan(0, 0, 1));

				Match match = regex.Match(val);

				if (!match.Success)
					throw new FormatException();

				// Enum.Parse is case-sensitive and throws ArgumentException for a name that
				// ProxyUsage does not define.
				return new JobProxySettings((ProxyUsage)Enum.Parse(
					typeof(ProxyUsage), match.Groups["usage"].Value),
					match.Groups["list"].Value,
					match.Groups["bypass"].Value);
			}

			return base.ConvertFrom(context, culture, value);
		}
	}
}
