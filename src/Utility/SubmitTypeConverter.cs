/*
 * A one-way WPF binding converter that turns a ClientTask into a label. The label is the localized
 * text for its submit type, followed by the localized upload or download word in parentheses when
 * the transfer type matches. Any other input gives an empty string, and ConvertBack is not
 * supported.
 */
using CaldeRia.ClassLib;
using System;
using System.Windows.Data;

namespace CaldeRia.Utility
{
    public class SubmitTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string submitTypeText = string.Empty;

                if (value is ClientTask)
                {
                    ClientTask task = (ClientTask)value;
                    SubmitType submitType = task.SubmitType;
                    // A submit type other than Plugin or Manual leaves the text empty, so the
                    // result can be just the parenthesized part, such as "(" + the L29 literal +
                    // ")".
                    switch (submitType)
                    {
                        case SubmitType.Plugin: submitTypeText = LangHelper.GetLiteral("Utility.Converter.L1"); break;
                        case SubmitType.Manual: submitTypeText = LangHelper.GetLiteral("Utility.Converter.L2"); break;
                    }
                    if (task.TransferType == TransferStatus.Upload)
                    {
                        submitTypeText = submitTypeText + "(" + LangHelper.GetLiteral("Utility.Converter.L29") + ")";
                    }
                    if (task.TransferType == TransferStatus.Download)
                    {
                        submitTypeText = submitTypeText + "(" + LangHelper.GetLiteral("Utility.Converter.L28") + ")";
                    }
                }

                return submitTypeText;
            }
            catch (Exception)
            {
                // Any exception inside the try block gives an empty label instead of propagating
                // out of the binding.
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
