using DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerBL;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    /// <summary>
    /// Provides a converter which converts the integer level to a Thickness instance representing the indentation
    /// </summary>
    public class LevelToIndentConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        #region Fields (2)

        /// <summary>
        /// Each level indents by one expander width, so level 3 gives a left margin of 57.
        /// </summary>
        private const double kExpanderWidth = 19;
        LevelToIndentConverter _converter;

        #endregion Fields

        #region Methods (3)

        // Public Methods (3) 

        /// <summary>
        /// 将整数级别转换为表示缩进的厚度实例。
        /// Converts the integer level to a thickness instance representing the indentation.
        /// </summary>
        /// <param name="o">
        /// 要转换的值。
        /// The value to convert.
        /// </param>
        /// <param name="type">
        /// The type of the data.	
        /// </param>
        /// <param name="parameter">
        /// 参数
        /// Parameters.
        /// </param>
        /// <param name="culture">
        /// 该范围的区域性。
        /// The culture of the scope.
        /// </param>
        /// <returns>
        /// A Thickness instance representing the indentation.
        /// Thickness 实例表示缩进。
        /// </returns>
        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // A direct unboxing cast: the bound value must be a boxed int, and null or any other
            // type throws.
            int level = (int)o;
            return new Thickness(level * kExpanderWidth, 0, 0, 0);
        }

        /// <summary>
        /// 不支持反向转换。
        /// Converting back is not supported.
        /// </summary>
        /// <param name="o">
        /// 要转换的值。
        /// The value to convert.
        /// </param>
        /// <param name="type">
        /// The type of the data.	
        /// </param>
        /// <param name="parameter">
        /// 参数
        /// Parameters.
        /// </param>
        /// <param name="culture">
        /// 该范围的区域性。
        /// The culture of the scope.
        /// </param>
        /// <returns>
        /// Never returns.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 当在派生类中实现时，将返回一个对象，该对象是此 markup extension 的值。
        /// When implemented in a derived class, returns an object that is the value of this markup extension.
        /// </summary>
        /// <param name="serviceProvider">
        /// an object that can provide services for the markup extension. This object is expected to provide an System.Windows.Markup.IXamlTypeResolver service.
        /// 一个可以为标记扩展提供服务的对象。该对象应提供 System.Windows.Markup.IXamlTypeResolver 服务。
        /// </param>
        /// <returns>
        /// 表示该 markup extension 的值的对象。
        /// An object that is the value of this markup extension.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The same converter instance is returned for every use of this markup extension.
            if (_converter == null)
            {
                _converter = new LevelToIndentConverter();
            }

            return _converter;
        }

        #endregion Methods
    }

    /// <summary>
    /// 提供根据树结构的扩展器和缩进的水平轴位置计算树的垂直布局路径的高度的转换器。
    /// Provides a converter that calculates the height of the vertical layout path of the tree, 
    /// based on the horizontal axis positions of the extenders and indentations of the tree structure.
    /// </summary>
    public class PathHeightConverter : System.Windows.Markup.MarkupExtension, IMultiValueConverter
    {
        #region Fields (2)

        /// <summary>
        /// The indent of one level; it must equal LevelToIndentConverter's kExpanderWidth for the
        /// connector to line up with the indent.
        /// </summary>
        private const int kExpanderWidth = 19;
        PathHeightConverter _converter;

        #endregion Fields

        #region Methods (3)

        // Public Methods (3) 

        /// <summary>
        /// 计算显示垂直布局路径所需的高度。
        /// Calculate the height required to display the vertical layout path.
        /// </summary>
        /// <param name="values">
        /// 用于计算 System.Windows.Data.MultiBinding 主体的 System.Windows.Data.Binding 对象数组。
        /// An array of System.Windows.Data.Binding objects to calculate on the body of the System.Windows.Data.MultiBinding.
        /// </param>
        /// <param name="targetType">
        /// 绑定目标属性的类型。
        /// The type of the binding target property.
        /// </param>
        /// <param name="parameter">
        /// 要使用的转换器参数。
        /// Converter parameters to use.
        /// </param>
        /// <param name="culture">
        /// 要在转换器中使用的区域性。
        /// The culture to use in the converter.	
        /// </param>
        /// <returns>
        /// 一个表示要在 a 中显示的数据的转换对象 System.Windows.Data.MultiBinding。
        /// A converted object that represents the data to display at a System.Windows.Data.MultiBinding.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string formatString = "";
            // values[4] is the int level; with 19 per level, level 2 gives x = 37, one pixel left
            // of the 38 indent boundary.
            int offset = (int)values[4] * kExpanderWidth - 1;
            double y;
            // values[3] is checked first and wins over values[2]; each cast needs a boxed bool,
            // and the heights in values[0] and values[1] must be boxed doubles.
            if ((bool)values[3])
            {
                // use half height
                y = (double)values[0] / 2;
                // Every branch passes offset twice followed by y, using invariant culture so that
                // decimals are written with '.', which Geometry.Parse requires.
                return Geometry.Parse(string.Format(System.Globalization.CultureInfo.InvariantCulture, formatString, offset, offset, y));
            }
            else if (!((bool)values[2]))
            {
                // use full height
                y = (double)values[0];
                return Geometry.Parse(string.Format(System.Globalization.CultureInfo.InvariantCulture, formatString, offset, offset, y));
            }
            else
            {
                // Adds values[1] to values[0]; for example, 20 and 30 give y = 50.
                y = (double)values[0] + (double)values[1];
                return Geometry.Parse(string.Format(System.Globalization.CultureInfo.InvariantCulture, formatString, offset, offset, y));
            }
        }

        /// <summary>
        /// 将目标数据转换为源数据。
        /// Converts target data into source data.
        /// </summary>
        /// <param name="value">
        /// 绑定目标生成的值。
        /// Value produced by the binding target.
        /// </param>
        /// <param name="targetTypes">
        /// 要转换为的类型数组。
        /// An array of types to convert to.
        /// </param>
        /// <param name="parameter">
        /// 要使用的转换器参数。
        /// Converter parameters to use.
        /// </param>
        /// <param name="culture">
        /// 要在转换器中使用的区域性。
        /// The culture to use in the converter.	
        /// </param>
        /// <returns>
        /// 一个值为 A System.Object 的数组，这些值已转换回源类型。
        /// An array of System.Object values that have been converted back to the source type.
        /// </returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 当在派生类中实现时，将返回一个对象，该对象是此 markup extension 的值。
        /// When implemented in a derived class, returns an object that is the value of this markup extension.
        /// </summary>
        /// <param name="serviceProvider">
        /// an object that can provide services for the markup extension. This object is expected to provide an System.Windows.Markup.IXamlTypeResolver service.
        /// 一个可以为标记扩展提供服务的对象。该对象应提供 System.Windows.Markup.IXamlTypeResolver 服务。
        /// </param>
        /// <returns>
        /// 表示该 markup extension 的值的对象。
        /// An object that is the value of this markup extension.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new PathHeightConverter();
            }

            return _converter;
        }

        #endregion Methods
    }
}
