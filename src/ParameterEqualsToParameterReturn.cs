/*
 * Maps a bound value to an output chosen through a '*'-separated parameter: candidate values, the
 * value returned on a match, an optional property name and a default. Candidates are converted to
 * the bound value's type (enums by name) and compared with Equals. The first match, or failing
 * that the default string, is converted to the target type, or set on a newly created target
 * instance when a property name is given.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace IxvoRo {
    public class ParameterEqualsToParameterReturn : IValueConverter {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            //parameter format: compare values separated by '/' * return value * property name (empty to convert directly) * default value
            string tmpSplitString = parameter.ToString();
            string[] splitResult = tmpSplitString.Split(new[] { "*" }, StringSplitOptions.None);
            object returnValue = null;
            // Any parameter without exactly four parts returns null.
            if (splitResult.Length.Equals(4)) {
                string[] compareValue = splitResult[0].Split(new string[] { "/" }, StringSplitOptions.None);
                // A null value skips the comparison loop and falls through to the default.
                for (int i = 0; value != null && i < compareValue.Length; ++i) {
                    string cVal = compareValue[i];
                    object cVal_Converted = null;
                    //change string to enum
                    if (value.GetType().IsEnum == false) {
                        cVal_Converted = System.Convert.ChangeType(cVal, value.GetType());
                    } else {
                        cVal_Converted = Enum.Parse(value.GetType(), cVal);
                    }
                    if (value.Equals(cVal_Converted) == true) {
                        // With an empty property name the return string is converted directly.
                        // E.g. value 2 with parameter "1/2*5**0" and an int target matches the
                        // second candidate and returns 5, while value 7 returns the default 0.
                        int equals = splitResult[2].CompareTo("");
                        if (equals.Equals(0)) {
                            if (targetType.IsEnum == false) {
                                returnValue = System.Convert.ChangeType(splitResult[1], targetType);
                            } else {
                                returnValue = Enum.Parse(targetType, splitResult[1]);
                            }
                            break;
                        } else {
                            // The target type is instantiated with its parameterless constructor
                            // and the string is converted to the named property's type. A
                            // read-only property is filled instead by building a second instance
                            // through a constructor taking that one value.
                            var retValue = Activator.CreateInstance(targetType);
                            PropertyInfo propInfo = targetType.GetProperty(splitResult[2]);

                            var propValue = System.Convert.ChangeType(splitResult[1], propInfo.PropertyType);

                            if (propInfo.CanWrite == false) {
                                retValue = Activator.CreateInstance(targetType, propValue);
                            } else {
                                propInfo.SetValue(retValue, propValue);
                            }

                            returnValue = retValue;
                            break;
                        }
                    }
                }

                //return default value
                if (returnValue == null) {
                    // Reached when no candidate matched; the default part is converted by the same
                    // two routes as a match.
                    int equals = splitResult[2].CompareTo("");
                    if (equals.Equals(0)) {
                        if (targetType.IsEnum == false) {
                            returnValue = System.Convert.ChangeType(splitResult[3], targetType);
                        } else {
                            returnValue = Enum.Parse(targetType, splitResult[3]);
                        }
                    } else {
                        var retValue = Activator.CreateInstance(targetType);
                        PropertyInfo propInfo = targetType.GetProperty(splitResult[2]);

                        var propValue = System.Convert.ChangeType(splitResult[3], propInfo.PropertyType);

                        if (propInfo.CanWrite == false) {
                            retValue = Activator.CreateInstance(targetType, propValue);
                        } else {
                            propInfo.SetValue(retValue, propValue);
                        }

                        returnValue = retValue;
                    }
                }
            }

            return returnValue;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
