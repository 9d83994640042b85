/*
 * Builds values and objects from text by reflection: it resolves type names, converts strings to
 * primitives, arrays, lists, dictionaries, ranges and pairs, and calls methods and constructors
 * from string arguments. The XML reader in GetObject walks the document once and turns each
 * object, ctor, property and method element into a _tempObjectInfo record. It keeps open records
 * on a stack and finished ones in a dictionary keyed by id. After the read, _fillObject starts at
 * the root record and recursively resolves references, creates instances, sets members and calls
 * methods. Text values pass through ConvertTo, and type names through ConvertToType, which
 * searches the namespaces declared by using elements.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System_Extension_Library.System.Reflection;

namespace System.Reflection
{
    /// <summary>
    /// Some extended methods for System.Reflection.
    /// </summary>
    public static class ReflectionEx
    {
        /// <summary>
        /// Invoke a method and fill optional parameters automatically.
        /// </summary>
        /// <param name="method">invoke instance</param>
        /// <param name="obj">the object will invoke this method, null if the method is static</param>
        /// <param name="parameters">parameters of the method</param>
        /// <param name="autoFillOptionalParameters">whether to fill optional parameters automatically</param>
        /// <returns>the value of the method</returns>
        public static object Invoke(this MethodInfo method, object obj, object[] parameters, bool autoFillOptionalParameters)
        {
            // Defaults are filled in only when fewer arguments are supplied than declared and the
            // first missing parameter is optional. For example, f(int a, int b = 5, int c = 7)
            // called with {1} gives parameterCount 1; needParameters[1] is optional, so the call
            // receives {1, 5, 7}.
            var needParameters = method.GetParameters();
            // A null argument array counts as zero arguments, so a method whose parameters are all
            // optional can be called with null.
            var parameterCount = parameters == null ? 0 : parameters.Length;
            var needParameterCount = needParameters.Length;
            if (needParameterCount > parameterCount && needParameters[parameterCount].IsOptional)
            {
                // The supplied arguments are copied to the front of a full-length array, and the
                // remaining slots take each parameter's DefaultValue.
                object[] paras = new object[needParameterCount];
                if (parameters != null) parameters.CopyTo(paras, 0);
                for (int i = parameterCount; i < needParameterCount; i++)
                    paras[i] = needParameters[i].DefaultValue;
                return method.Invoke(obj, paras);
            }
            // The arguments are passed through unchanged, so a count mismatch with a required
            // parameter is reported by MethodInfo.Invoke itself.
            return method.Invoke(obj, parameters);
        }

        /// <summary>
        /// Invoke a constructor and fill optional parameters automatically.
        /// </summary>
        /// <param name="constructor">invoke instance</param>
        /// <param name="parameters">parameters of the constructor</param>
        /// <param name="autoFillOptionalParameters">whether to fill optional parameters automatically</param>
        /// <returns>the constructed object</returns>
        public static object Invoke(this ConstructorInfo constructor, object[] parameters, bool autoFillOptionalParameters)
        {
            // This is the same filling rule as the method overload. For example, ctor(string s,
            // int n = 3) with {"x"} is invoked with {"x", 3}.
            var needParameters = constructor.GetParameters();
            var parameterCount = parameters == null ? 0 : parameters.Length;
            var needParameterCount = needParameters.Length;
            if (needParameterCount > parameterCount && needParameters[parameterCount].IsOptional)
            {
                object[] paras = new object[needParameterCount];
                if (parameters != null) parameters.CopyTo(paras, 0);
                for (int i = parameterCount; i < needParameterCount; i++)
                    paras[i] = needParameters[i].DefaultValue;
                return constructor.Invoke(paras);
            }
            return constructor.Invoke(parameters);
        }

        /// <summary>
        /// Attempts to constructs an object of target type with the given parameters.
        /// </summary>
        /// <param name="type">target object type.</param>
        /// <param name="parameters">constructor parameters passed in as strings.</param>
        /// <returns>the constructed object</returns>
        
        public static object InvokeConstructor(this Type type, string[] parameters)
        {
            // Tries each public constructor in the order GetConstructors returns them. The first
            // one whose parameter count fits the strings, either exactly or with an optional
            // parameter at the first missing position, and that converts and runs without
            // throwing, supplies the result. Any exception moves on to the next constructor, and
            // null is returned if none succeeds.
            var constructors = type.GetConstructors();
            foreach (var constructor in constructors)
            {
                try
                {
                    var paraInfos = constructor.GetParameters();
                    var needParameterCount = paraInfos.Length;
                    // A null parameters array throws here inside the try, so every constructor is
                    // skipped and the method returns null.
                    var parameterCount = parameters.Length;
                    if (needParameterCount == parameterCount)
                    {
                        var paras = new object[parameterCount];
                        for (int i = 0; i < parameterCount; i++)
                        {
                            // Empty or null strings become null arguments and string parameters
                            // take the raw text. Every other type goes through ConvertTo; for
                            // example, "42" becomes 42 for an int parameter.
                            if (StringEx.IsNullOrEmpty(parameters[i])) paras[i] = null;
                            else if (paraInfos[i].ParameterType.Equals(typeof(string))) paras[i] = parameters[i];
                            else
                            {
                                var para = ConvertTo(parameters[i], paraInfos[i].ParameterType, false);
                                // When conversion yields null, the slot keeps its default null,
                                // and Invoke then decides whether that argument is acceptable.
                                if (para != null) paras[i] = para;
                            }
                        }
                        // An exception raised by the constructor body lands in the catch below, so
                        // the next constructor is tried.
                        return constructor.Invoke(paras);
                    }
                    // Fewer strings than parameters are accepted only when the first unfilled
                    // parameter is optional. For example, ctor(int x, int y = 3) with {"1"} is
                    // invoked with {1, 3}.
                    if (needParameterCount > parameterCount && paraInfos[parameterCount].IsOptional)
                    {
                        var paras = new object[needParameterCount];
                        int i;
                        for (i = 0; i < parameterCount; i++)
                        {
                            if (StringEx.IsNullOrEmpty(parameters[i])) paras[i] = null;
                            else if (paraInfos[i].ParameterType.Equals(typeof(string))) paras[i] = parameters[i];
                            else
                            {
                                var para = ConvertTo(parameters[i], paraInfos[i].ParameterType, false);
                                if (para != null) paras[i] = para;
                            }
                        }
                        // i continues from the first unfilled position, so only the trailing
                        // parameters receive DefaultValue.
                        for (; i < needParameterCount; i++)
                            paras[i] = paraInfos[i].DefaultValue;
                        return constructor.Invoke(paras);
                    }
                }
                catch
                {
                    continue;
                }
            }
            return null;
        }

        /// <summary>
        /// Invokes a method of target type with the given parameters.
        /// </summary>
        /// <param name="type">target object type.</param>
        /// <param name="methodName">method name.</param>
        /// <param name="obj">the object which will invoke the method. null if the method is static.</param>
        /// <param name="parameters">method parameters passed in as strings</param>
        /// <param name="extensions">the extension of this type. it can be null.</param>
        /// <returns>the return value of the method</returns>
        public static object InvokeMethod(this Type type, string methodName, object obj, string[] parameters, Type[] extensions = null)
        {
            // Looks on the type's own public methods first. Only if none of the same-named
            // overloads can be invoked does it try each extension type in turn, passing obj as the
            // first argument. If nothing runs, it raises MissingMethodException naming the type
            // and method.
            object r;
            var methods = type.GetMethods();
            bool ok = _invokeMethod(methods, methodName, obj, parameters, out r);
            if (ok) return r;
            if (extensions != null)
            {
                foreach (var e in extensions)
                {
                    var extensionMethods = e.GetMethods();
                    ok = _invokeExtensionMethod(extensionMethods, methodName, obj, parameters, out r);
                    if (ok) return r;
                }
            }
            throw new MissingMethodException(type.FullName, methodName);
        }

        /// <summary>
        /// Tries every public overload with a matching name. Conversion failures and argument
        /// mismatches skip to the next overload, but exceptions thrown inside the invoked method
        /// escape as TargetInvocationException. It returns true with the method's result in output
        /// as soon as one overload is invoked.
        /// </summary>
        private static bool _invokeMethod(MethodInfo[] methods, string methodName, object obj, string[] parameters, out object output)
        {
            foreach (var method in methods)
            {
                if (method.Name != methodName) continue;
                try
                {
                    var needParameters = method.GetParameters();
                    var needParameterCount = needParameters.Length;
                    // A null argument list is treated as zero arguments, which matches
                    // parameterless overloads or overloads whose first parameter is optional.
                    var parameterCount = parameters == null ? 0 : parameters.Length;
                    if (needParameterCount == parameterCount)
                    {
                        var paras = new object[parameterCount];
                        for (int i = 0; i < parameterCount; i++)
                        {
                            // This is the same per-argument rule as InvokeConstructor: empty text
                            // becomes null, string parameters get the raw text, and every other
                            // parameter is converted.
                            if (StringEx.IsNullOrEmpty(parameters[i])) paras[i] = null;
                            else if (needParameters[i].ParameterType.Equals(typeof(string))) paras[i] = parameters[i];
                            else
                            {
                                var para = ConvertTo(parameters[i], needParameters[i].ParameterType, false);
                                if (para != null) paras[i] = para;
                            }
                        }
                        output = method.Invoke(obj, paras);
                        return true;
                    }
                    // With fewer strings than parameters, the trailing defaults are filled only
                    // when the first missing parameter is optional.
                    if (needParameterCount > parameterCount && needParameters[parameterCount].IsOptional)
                    {
                        object[] paras = new object[needParameterCount];
                        int i;
                        for (i = 0; i < parameterCount; i++)
                        {
                            if (StringEx.IsNullOrEmpty(parameters[i])) paras[i] = null;
                            else if (needParameters[i].ParameterType.Equals(typeof(string))) paras[i] = parameters[i];
                            else
                            {
                                var para = ConvertTo(parameters[i], needParameters[i].ParameterType, false);
                                if (para != null) paras[i] = para;
                            }
                        }
                        for (; i < needParameterCount; i++)
                            paras[i] = needParameters[i].DefaultValue;
                        output = method.Invoke(obj, paras);
                        return true;
                    }
                }
                catch (Exception e) when (!(e is TargetInvocationException))
                {
                    // For example, an overload taking an int that receives "abc" fails in
                    // ConvertTo and lands here, so the next overload of the same name gets a turn.
                    continue;
                }
            }
            output = null;
            return false;
        }

        /// <summary>
        /// Matches static extension methods whose first parameter receives obj, so each candidate
        /// must declare one more parameter than there are strings. For example, {"3"} against
        /// static M(T t, int n) gives parameterCount 2 and the call uses {obj, 3}.
        /// </summary>
        private static bool _invokeExtensionMethod(MethodInfo[] methods, string methodName, object obj, string[] parameters, out object output)
        {
            foreach (var method in methods)
            {
                if (method.Name != methodName) continue;
                try
                {
                    var needParameters = method.GetParameters();
                    var needParameterCount = needParameters.Length;
                    // Adding one accounts for the receiver slot in front of the string arguments.
                    var parameterCount = (parameters == null ? 0 : parameters.Length) + 1;//need += 1
                    if (needParameterCount == parameterCount)
                    {
                        var paras = new object[parameterCount];
                        paras[0] = obj;
                        // i indexes the strings and j indexes the method parameters, one position
                        // later. Empty strings leave their slot null, and string parameters still
                        // pass through ConvertTo, which returns string text unchanged.
                        for (int i = 0, j = 1; i < parameterCount - 1; i++, j++)
                        {
                            if (!StringEx.IsNullOrEmpty(parameters[i]))
                            {
                                var para = ConvertTo(parameters[i], needParameters[j].ParameterType, false);
                                if (para != null) paras[j] = para;
                            }
                        }
                        // The target is null because extension methods are static; obj has already
                        // been placed in paras[0].
                        output = method.Invoke(null, paras);
                        return true;
                    }
                    if (needParameterCount > parameterCount && needParameters[parameterCount].IsOptional)
                    {
                        object[] paras = new object[needParameterCount];
                        paras[0] = obj;
                        int i, j;
                        for (i = 0, j = 1; i < parameterCount - 1; i++, j++)
                        {
                            if (!StringEx.IsNullOrEmpty(parameters[i]))
                            {
                                var para = ConvertTo(parameters[i], needParameters[j].ParameterType, false);
                                if (para != null) paras[j] = para;
                            }
                        }
                        // After the loop i equals parameterCount - 1, and the increment makes it
                        // parameterCount, the first parameter with no argument. For example, two
                        // strings give parameterCount 3, the loop stops at i = 2, and defaults
                        // start at index 3.
                        i++;//need += 1
                        for (; i < needParameterCount; i++)
                            paras[i] = needParameters[i].DefaultValue;
                        output = method.Invoke(null, paras);
                        return true;
                    }
                }
                catch (Exception e) when (!(e is TargetInvocationException))
                {
                    continue;
                }
            }
            output = null;
            return false;
        }

        /// <summary>
        /// Check whether a type has a property (at least one method name is this name).
        /// </summary>
        /// <param name="type">the type</param>
        /// <param name="methodName">the property name</param>
        /// <param name="extensions">the extension of this type. it can be null.</param>
        /// <returns>has or not</returns>
        public static bool HasMethod(this Type type, string methodName, Type[] extensions = null)
        {
            // Type.GetMethod throws AmbiguousMatchException when several overloads share the name;
            // that is caught below and reported as true, so any overload counts. The extension
            // types are consulted only when the type itself has no method of that name, and null
            // entries are skipped.
            try
            {
                var m = type.GetMethod(methodName);
                if (m == null)
                {
                    if (extensions != null)
                    {
                        foreach (var extType in extensions)
                        {
                            if (extType != null) m = extType.GetMethod(methodName);
                            if (m != null) return true;
                        }
                        return false;
                    }
                    return false;
                }
                return true;
            }
            catch (AmbiguousMatchException) { return true; }
        }

        /// <summary>
        /// Get method information by the name of method and the types of parameters.
        /// </summary>
        /// <param name="type">the type to find the method</param>
        /// <param name="name">the name of the method</param>
        /// <param name="types">an array of the method parameter types</param>
        /// <param name="checkOptionalParameters">whether to find the method with optional parameter</param>
        /// <param name="extensions">the extension of this type. it can be null.</param>
        /// <returns>the method informantion. null if not found.</returns>
        public static MethodInfo GetMethod(this Type type, string name, Type[] types, bool checkOptionalParameters, Type[] extensions = null)
        {
            // With the flag set, _getMethod also accepts methods that have trailing optional
            // parameters. If the type has no such method, the search moves to the extension types,
            // where the parameter types are first extended with the receiver type. Without the
            // flag, the search is an exact Type.GetMethod match, and null parameter types mean no
            // parameters.
            if (checkOptionalParameters)
            {
                var methods = type.GetMethods();
                var m = _getMethod(methods, name, types);
                if (m == null && extensions != null)
                {
                    // AddFirst is applied to the parameter types with the receiver type, and the
                    // result is compared position by position against each extension method's
                    // parameters.
                    types = types.AddFirst(type);
                    foreach (var t in extensions)
                    {
                        methods = t.GetMethods();
                        m = _getMethod(methods, name, types);
                        if (m != null) return m;
                    }
                }
                return m;
            }
            else return type.GetMethod(name, types == null ? Type.EmptyTypes : types);
        }

        /// <summary>
        /// Returns the first method, in GetMethods order, that has the given name and whose leading
        /// parameter types equal paraTypes exactly; a derived type does not match its base. The
        /// method must declare exactly paraCount parameters, or more with the next one optional.
        /// For example, {int} matches M(int a, string s = "x").
        /// </summary>
        private static MethodInfo _getMethod(MethodInfo[] methods, string name, Type[] paraTypes)
        {
            var paraCount = paraTypes == null ? 0 : paraTypes.Length;
            foreach (var method in methods)
            {
                if (method.Name != name) continue;
                var parameters = method.GetParameters();
                if (parameters.Length >= paraCount)
                {
                    if (parameters.Length == paraCount)
                    {
                        var ok = true;
                        for (int i = 0; i < paraCount; i++)
                        {
                            if (!parameters[i].ParameterType.Equals(paraTypes[i]))
                            {
                                ok = false;
                                break;
                            }
                        }
                        if (!ok) continue;
                        return method;
                    }
                    // Here parameters.Length is greater than paraCount, so index paraCount exists
                    // and is the first parameter with no given type.
                    if (parameters[paraCount].IsOptional)
                    {
                        var ok = true;
                        for (int i = 0; i < paraCount; i++)
                        {
                            if (!parameters[i].ParameterType.Equals(paraTypes[i]))
                            {
                                ok = false;
                                break;
                            }
                        }
                        if (ok) return method;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the value of the property. It can not be null.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The value of the property.</returns>
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            // obj must be non-null. GetProperty returns null for an unknown name, so a missing
            // property throws NullReferenceException on the GetValue call, and an ambiguous name
            // throws from GetProperty.
            Type type = obj.GetType();
            return type.GetProperty(propertyName).GetValue(obj, null);
        }

        /// <summary>
        /// Gets the type of the property. It can not be null.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The type of the property.</returns>
        public static Type GetPropertyType(this object obj, string propertyName)
        {
            // The lookup uses the runtime type of obj, so a property declared only on a derived
            // class is still found. Both overloads throw when no public property has that name.
            var type = obj.GetType();
            var property = type.GetProperty(propertyName);
            return property.PropertyType;
        }

        /// <summary>
        /// Gets the type of the property. It can not be null.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The type of the property.</returns>
        public static Type GetPropertyType(this Type type, string propertyName)
        {
            var property = type.GetProperty(propertyName);
            return property.PropertyType;
        }

        /// <summary>
        /// Gets the readable properties of the type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The readable properties of the type.</returns>
        public static PropertyInfo[] GetReadableProperties(this Type type)
        {
            // Only public properties returned by GetProperties are considered. The readable and
            // writable filters test CanRead and CanWrite on each one.
            var properties = type.GetProperties();
            return properties.Where(n => n.CanRead).ToArray();
        }

        /// <summary>
        /// Gets the writable properties of the type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The writable properties of the type.</returns>
        public static PropertyInfo[] GetWritableProperties(this Type type)
        {
            var properties = type.GetProperties();
            return properties.Where(n => n.CanWrite).ToArray();
        }

        /// <summary>
        /// The name is trimmed and lowercased before matching, so "Int" or " INT " resolve to int.
        /// Some aliases share a type: float and single, datetime, date and time, bitmap and image.
        /// Unmatched names go to _findType with their original text.
        /// </summary>
        private static Type _getType(this string type, IList<string> namespaces)
        {
            var t = type.Trim().ToLower();
            switch (t)
            {
                case "int": return typeof(int);
                case "bool": return typeof(bool);
                case "string": return typeof(string);
                case "long": return typeof(long);
                case "double": return typeof(double);
                case "byte": return typeof(byte);
                case "float":
                case "single": return typeof(float);
                case "object": return typeof(object);
                case "datetime":
                case "date":
                case "time": return typeof(DateTime);
                case "char": return typeof(char);
                case "short": return typeof(short);
                case "ushort": return typeof(ushort);
                case "ulong": return typeof(ulong);
                case "uint": return typeof(uint);
                case "bitmap":
                case "image": return typeof(Bitmap);
                case "sbyte": return typeof(sbyte);
                case "decimal": return typeof(decimal);
                default: return _findType(type, namespaces);
            }
        }

        /// <summary>
        /// Type.GetType is tried with the name as given first. When that fails and namespaces are
        /// supplied, each namespace is tried as a prefix: first with Type.GetType, then by loading
        /// the assembly named after the namespace. For example, "Point" with {"System.Drawing"}
        /// tries "System.Drawing.Point". The result is null when every attempt fails.
        /// </summary>
        private static Type _findType(this string type, IList<string> namespaces)
        {
            var t = Type.GetType(type);
            if (namespaces == null) return t;
            if (t == null)
            {
                for (int i = 0; i < namespaces.Count; i++)
                {
                    var ns = namespaces[i];
                    var fullname = ns + '.' + type;
                    t = Type.GetType(fullname);
                    if (t != null) return t;
                    // The null-conditional skips a namespace for which no assembly was loaded, so
                    // the loop goes on to the next namespace.
                    t = Assembly.LoadWithPartialName(ns)?.GetType(fullname);
                    if (t != null) return t;
                }
            }
            return t;
        }

        /// <summary>
        /// Converts string to type.
        /// </summary>
        /// <param name="type">The string of type.</param>
        /// <param name="namespaces">The list of namespace this method will search.</param>
        /// <returns>The coreesponding type.</returns>
        public static Type ConvertToType(this string type, IList<string> namespaces = null)
        {
            // Suffixes are stripped recursively from the outside in. "int[]" and "arrayOfint" both
            // give int[], and "int*" gives a pointer to int. Because "[]" is checked first,
            // "int*[]" becomes an array of int pointers.
            type = type.Trim();
            if (type.EndsWith("[]")) return ConvertToType(type.Substring(0, type.Length - 2), namespaces).MakeArrayType();
            if (type.StartsWith("arrayOf")) return ConvertToType(type.Substring(7), namespaces).MakeArrayType();
            if (type.EndsWith("*")) return ConvertToType(type.Substring(0, type.Length - 1), namespaces).MakePointerType();
            // Generic arguments can be written as "List<int>", "List`int`" or "List_int_". The
            // opening marker is the first of '<', '`' or '_', and the closing marker is the last
            // of '>', '`' or '_'.
            var open = type.IndexOfAny(new[] { '<', '`', '_' });
            if (open != -1)
            {
                // A name that begins with a marker has no generic definition name before it, so it
                // resolves to nothing.
                if (open == 0) return null;
                open++;
                int close = type.LastIndexOfAny(new[] { '>', '`', '_' });
                if (close > -1)
                {
                    // For "Dictionary<string,int>", the '<' sits at 10, so open becomes 11 and
                    // close is 21. The argument text is "string,int", which yields two argument
                    // types.
                    var i = close - open;
                    if (i > 0)
                    {
                        var subTypes = ConvertToTypes(type.Substring(open, close - open).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), namespaces);

                        // The definition name becomes the text before the marker, a backtick and
                        // the argument count, so "Dictionary<string,int>" becomes "Dictionary`2".
                        // The short names List, Dictionary, Pair and Range are mapped to full
                        // names; any other definition must be found through the namespaces.
                        var genericTypeStr = type.Substring(0, open - 1) + '`' + subTypes.Length.ToString();
                        if (genericTypeStr == "List`1") genericTypeStr = "System.Collections.Generic.List`1";
                        else if (genericTypeStr == "Dictionary`2") genericTypeStr = "System.Collections.Generic.Dictionary`2";
                        else if (genericTypeStr == "Pair`2") genericTypeStr = "System.Pair`2";
                        else if (genericTypeStr == "Pair`1") genericTypeStr = "System.Pair`1";
                        else if (genericTypeStr == "Range`1") genericTypeStr = "System.Range`1";

                        Type genericType = _findType(genericTypeStr, namespaces);
                        // MakeGenericType builds the closed type, for example Dictionary<string,
                        // int>.
                        return genericType.MakeGenericType(subTypes);
                    }
                    return null;
                }
                return null;
            }
            else return _getType(type, namespaces);
        }

        /// <summary>
        /// Each name is resolved independently with the same namespace list. A name that fails
        /// leaves a null element at its position.
        /// </summary>
        private static Type[] ConvertToTypes(this IList<string> types, IList<string> namespaces = null)
        {
            var count = types.Count;
            var converted = new Type[count];
            for (int i = 0; i < count; i++)
                converted[i] = types[i].ConvertToType(namespaces);
            return converted;
        }

        /// <summary>
        /// Checks whether the value is one of the basic types (integer, string, etc.).
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Whether it is a basic type.</returns>
        public static bool IsBasicType(this object value)
        {
            // The value must be non-null, because its runtime type is inspected.
            return IsBasicType(value.GetType());
        }

        /// <summary>
        /// Checks whether the type is one of the basic types (integer, string, etc.).
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Whether it is a basic type.</returns>
        public static bool IsBasicType(this Type type)
        {
            // These are enums plus the primitive types, string, DateTime and decimal. GetObject
            // reads element text as a value only for these types and for arrays of them; object
            // and Bitmap are not included even though _getType names them.
            if (type.IsEnum || type == typeof(int) || type == typeof(long) || type == typeof(string) || type == typeof(byte) || type == typeof(double) || type == typeof(bool) || type == typeof(float) || type == typeof(char) || type == typeof(DateTime) || type == typeof(short) || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(sbyte) || type == typeof(decimal))
                return true;
            return false;
        }

        /// <summary>
        /// Enums are parsed from their text, and null text gives null. Other types go through the
        /// primitive converter; if that returns null, a public constructor taking a single string
        /// is invoked with the text. The result is null when neither applies.
        /// </summary>
        private static object _convertTo(string value, Type type, bool supportOptionalParameters)
        {
            if (type.IsEnum) return value == null ? null : Enum.Parse(type, value);
            // Convert.ToInt32 and its siblings turn a null object into zero, so null text for a
            // numeric type yields 0 rather than null.
            var ret = _convertTo(value, type);
            if (ret == null)//simple object
            {
                var constructor = type.GetConstructor(new[] { typeof(string) });
                if (constructor != null)//can be converted by constructor
                {
                    return constructor.Invoke(new object[] { value }, supportOptionalParameters);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns null for any type it does not handle, and callers treat that as the signal to
        /// try constructors. Convert methods throw FormatException or OverflowException on bad
        /// text, for example "300" converted to byte. They parse strings using the current culture.
        /// </summary>
        private static object _convertTo(object value, Type type)
        {
            if (type == typeof(int)) return Convert.ToInt32(value);
            if (type == typeof(long)) return Convert.ToInt64(value);
            if (type == typeof(byte)) return Convert.ToByte(value);
            if (type == typeof(char)) return Convert.ToChar(value);
            if (type == typeof(string)) return Convert.ToString(value);
            if (type == typeof(double)) return Convert.ToDouble(value);
            if (type == typeof(float)) return Convert.ToSingle(value);
            if (type == typeof(DateTime)) return Convert.ToDateTime(value);
            if (type == typeof(bool)) return Convert.ToBoolean(value);
            if (type == typeof(short)) return Convert.ToInt16(value);
            if (type == typeof(uint)) return Convert.ToUInt32(value);
            if (type == typeof(ulong)) return Convert.ToUInt64(value);
            if (type == typeof(ushort)) return Convert.ToUInt16(value);
            if (type == typeof(sbyte)) return Convert.ToSByte(value);
            if (type == typeof(decimal)) return Convert.ToDecimal(value);
            // char[] is built only from a string, one element per character; any other source
            // gives null.
            if (type == typeof(char[]))
            {
                if (value is string) return (value as string).ToArray();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Makes a type of the jagged array.
        /// </summary>
        /// <param name="elementType">The element type.</param>
        /// <param name="dimensions">The dimension of the array.</param>
        /// <returns>The dimension of the jagged array.</returns>
        public static Type MakeJaggedArrayType(this Type elementType, int dimensions)
        {
            // Wraps the type once per dimension, so int with 2 gives int[][]. A count of zero or
            // less returns the element type unchanged.
            var newType = elementType;
            while (dimensions-- > 0)
            {
                newType = newType.MakeArrayType();
            }
            return newType;
        }

        /// <summary>
        /// Get the type of the element in a array.
        /// </summary>
        /// <param name="arrayType">The array type.</param>
        /// <returns>The type of the element.</returns>
        public static Type GetElementTypeOfJaggedArray(this Type arrayType)
        {
            // Unwraps every array level, so int[][] gives int. A non-array type is returned as it
            // is.
            var newType = arrayType;
            while (newType.IsArray)
                newType = newType.GetElementType();
            return newType;
        }

        /// <summary>
        /// dimension counts levels from the outside, and each level splits on delimiters[dimension
        /// - 1]. For int[][] with {',', ';'}, "1,2;3" is split on ';' and then on ',', giving
        /// {{1,2},{3}}. Each level's array is sized by its piece count.
        /// </summary>
        private static Array _getArray(this string str, Type arrayType, char[] delimiters, bool trim, bool supportOptionalParameters, int dimension)
        {
            var delimiter = delimiters[dimension - 1];
            var ret = str.Split(new[] { delimiter });
            var elType = arrayType.GetElementType();
            var count = ret.Length;
            var array = Array.CreateInstance(arrayType.GetElementType(), count);
            if (dimension == 1)
            {
                // Only the innermost level follows the trim flag; the pieces of outer levels are
                // always trimmed.
                if (trim) ret.TrimAll();
                for (int i = 0; i < count; i++)
                    array.SetValue(_convertTo(ret[i], elType, supportOptionalParameters), i);
            }
            else
            {
                ret.TrimAll();
                for (int i = 0; i < count; i++)
                    array.SetValue(_getArray(ret[i], elType, delimiters, trim, supportOptionalParameters, dimension - 1), i);
            }
            return array;
        }

        /// <summary>
        /// Converts string to the type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="type">The type to convert to.</param>
        /// <param name="supportOptionalParameters">Whether the method support optional parameters.</param>
        /// <param name="trim">Trims the parameters or not.</param>
        /// <returns>The object.</returns>
        public static object ConvertTo(this string value, Type type, bool supportOptionalParameters = false, bool trim = true)
        {
            // The default delimiters split innermost elements and lists on ',' and a second array
            // dimension on ';'.
            return ConvertTo(value, type, new[] { ',', ';' }, supportOptionalParameters, trim);
        }

        /// <summary>
        /// Converts string to the type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="type">The type to convert to.</param>
        /// <param name="delimiters">The delimiters to separate array.</param>
        /// <param name="supportOptionalParameters">Whether the method support optional parameters.</param>
        /// <param name="trim">Trims the parameters or not.</param>
        /// <returns>The object.</returns>
        public static object ConvertTo(this string value, Type type, char[] delimiters, bool supportOptionalParameters = false, bool trim = true)
        {
            // A string target returns the input as it is, including null. For every other type,
            // null input falls through to the final return null.
            if (type.Equals(typeof(string))) return value;
            var delimiter = delimiters[0];
            if (value != null)
            {
                if (type.IsArray)
                {
                    // The depth is read from the type names. For int[][], Name is "Int32[][]",
                    // which has 9 characters, and the element name "Int32" has 5, so (9 - 5) / 2
                    // gives 2 dimensions.
                    return _getArray(value, type, delimiters, trim, supportOptionalParameters, (type.Name.Length - type.GetElementTypeOfJaggedArray().Name.Length) / 2);
                }
                else if (type.IsGenericType)
                {
                    var subTypes = type.GetGenericArguments();
                    var genericType = type.GetGenericTypeDefinition();
                    // GetInterface("IList") matches the non-generic IList that List<T> implements.
                    // Each piece is converted with the primitive-only converter and added through
                    // dynamic Add, so "1, 2,3" for List<int> gives [1, 2, 3] after trimming.
                    if (type.GetInterface("IList") != null)//list
                    {
                        #region
                        var argument = subTypes[0];
                        var ret = value.Split(new[] { delimiter });
                        if (trim) ret.TrimAll();
                        dynamic collection = Activator.CreateInstance(type);
                        foreach (var r in ret)
                        {
                            collection.Add((dynamic)_convertTo(r, argument));
                        }
                        return collection;
                        #endregion
                    }
                    else if (type.GetInterface("IDictionary") != null)//dictionary
                    {
                        #region
                        // Pieces alternate between key and value: "a,1,b,2" for
                        // Dictionary<string,int> gives {a:1, b:2}. A repeated key makes Add throw.
                        var key = subTypes[0];
                        var val = subTypes[1];
                        var ret = value.Split(new[] { delimiter });
                        if (trim) ret.TrimAll();
                        dynamic collection = Activator.CreateInstance(type);
                        for (int i = 0; i < ret.Length; i += 2)
                        {
                            collection.Add((dynamic)_convertTo(ret[i], key, supportOptionalParameters), (dynamic)_convertTo(ret[i + 1], val, supportOptionalParameters));
                        }
                        return collection;
                        #endregion
                    }
                    else
                    {
                        // Needs exactly two pieces and boxes them into Range<T> for the listed
                        // element types. Any other element type drops through to the final return
                        // null.
                        if (genericType == typeof(Range<>))//range
                        {
                            #region
                            var subType = subTypes[0];
                            var striped = value.Split(new[] { delimiter });
                            if (striped.Length == 2)
                            {
                                var first = _convertTo(striped[0], subType, supportOptionalParameters);
                                var second = _convertTo(striped[1], subType, supportOptionalParameters);
                                // The casts unbox exactly, which works because _convertTo returns
                                // a value already boxed as the requested type, for example an int
                                // from Convert.ToInt32.
                                if (subType == typeof(int)) return new Range<int>((int)first, (int)second);
                                else if (subType == typeof(long)) return new Range<long>((long)first, (long)second);
                                else if (subType == typeof(byte)) return new Range<byte>((byte)first, (byte)second);
                                else if (subType == typeof(double)) return new Range<double>((double)first, (double)second);
                                else if (subType == typeof(float)) return new Range<float>((float)first, (float)second);
                                else if (subType == typeof(DateTime)) return new Range<DateTime>((DateTime)first, (DateTime)second);
                                else if (subType == typeof(short)) return new Range<short>((short)first, (short)second);
                                else if (subType == typeof(uint)) return new Range<uint>((uint)first, (uint)second);
                                else if (subType == typeof(ulong)) return new Range<ulong>((ulong)first, (ulong)second);
                                else if (subType == typeof(ushort)) return new Range<ushort>((ushort)first, (ushort)second);
                                else if (subType == typeof(sbyte)) return new Range<sbyte>((sbyte)first, (sbyte)second);
                                else if (subType == typeof(decimal)) return new Range<decimal>((decimal)first, (decimal)second);
                            }
                            else return null;
                            #endregion
                        }
                        else if (genericType == typeof(Pair<>) || genericType == typeof(Pair<,>))//pair
                        {
                            #region
                            // Single-argument Pair<T> is built with explicit casts for the listed
                            // types, including char[]. Two-argument Pair<T1,T2> goes through
                            // Activator.CreateInstance with both converted values. For example,
                            // Pair<int> from "3, 4" gives (3, 4).
                            var striped = value.Split(new[] { delimiter });
                            if (trim) striped.TrimAll();
                            if (striped.Length == 2)
                            {
                                if (subTypes.Length == 1)
                                {
                                    var subType = subTypes[0];
                                    var first = _convertTo(striped[0], subType, supportOptionalParameters);
                                    var second = _convertTo(striped[1], subType, supportOptionalParameters);
                                    if (subType == typeof(int)) return new Pair<int>((int)first, (int)second);
                                    else if (subType == typeof(long)) return new Pair<long>((long)first, (long)second);
                                    else if (subType == typeof(byte)) return new Pair<byte>((byte)first, (byte)second);
                                    else if (subType == typeof(double)) return new Pair<double>((double)first, (double)second);
                                    else if (subType == typeof(float)) return new Pair<float>((float)first, (float)second);
                                    else if (subType == typeof(DateTime)) return new Pair<DateTime>((DateTime)first, (DateTime)second);
                                    else if (subType == typeof(short)) return new Pair<short>((short)first, (short)second);
                                    else if (subType == typeof(uint)) return new Pair<uint>((uint)first, (uint)second);
                                    else if (subType == typeof(ulong)) return new Pair<ulong>((ulong)first, (ulong)second);
                                    else if (subType == typeof(ushort)) return new Pair<ushort>((ushort)first, (ushort)second);
                                    else if (subType == typeof(sbyte)) return new Pair<sbyte>((sbyte)first, (sbyte)second);
                                    else if (subType == typeof(decimal)) return new Pair<decimal>((decimal)first, (decimal)second);
                                    else if (subType == typeof(char[])) return new Pair<char[]>((char[])first, (char[])second);
                                }
                                else
                                {
                                    var first = _convertTo(striped[0], subTypes[0], supportOptionalParameters);
                                    var second = _convertTo(striped[1], subTypes[1], supportOptionalParameters);
                                    dynamic pair = Activator.CreateInstance(type, first, second);
                                    return pair;
                                }
                            }
                            else return null;
                            #endregion
                        }
                        else return null;
                    }
                }
                else
                {
                    // For a plain type, primitive, enum and single-string-constructor conversions
                    // are tried first.
                    var ret = _convertTo(value, type, supportOptionalParameters);
                    if (ret == null)
                    {
                        #region primitive objects and classes that do not follow xml naming styles
                        // Otherwise the text is split and trimmed. A constructor taking exactly
                        // IList<string> receives the pieces, since string[] implements
                        // IList<string>; failing that, InvokeConstructor picks a constructor by
                        // count. For example, System.Drawing.Point from "3,4" has no string
                        // constructor, so Point(int, int) gives (3, 4).
                        string[] parts = value.Split(new[] { delimiter });
                        if (trim) parts.TrimAll();
                        var constructor = type.GetConstructor(new[] { typeof(IList<string>) });
                        if (constructor != null)
                        {
                            return constructor.Invoke(new object[] { parts }, supportOptionalParameters);
                        }
                        else
                        {
                            return type.InvokeConstructor(parts);
                        }
                        #endregion
                    }
                    else return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the object to some specified type.
        /// </summary>
        /// <param name="value">The object.</param>
        /// <param name="type">The type to convert to.</param>
        /// <param name="supportOptionalParameters">Whether the method support optional parameters.</param>
        /// <returns>The converted object.</returns>
        public static object ConvertTo(this object value, Type type, bool supportOptionalParameters = false)
        {
            // String input is routed to the string overload. Any other value goes through the
            // Convert-based converter, so a boxed long 5 becomes int 5. If that fails, a
            // constructor of the target type taking the value's exact runtime type is tried.
            var str = value as string;
            if (str != null) return ConvertTo(str, type, supportOptionalParameters);
            if (value == null) return null;
            var ret = _convertTo(value, type);
            if (ret == null && !type.Equals(typeof(object)))
            {
                var originType = value.GetType();
                var constructor = type.GetConstructor(new[] { originType });
                if (constructor != null)
                    return constructor.Invoke(new object[] { value }, supportOptionalParameters);
                return ret;
            }
            else return ret;
        }

        /// <summary>
        /// Parses object by a object description and returns the corresponding object. null will be returned if any error occurs. Format: [type]:[value].
        /// </summary>
        /// <param name="objectDescription">The object description.</param>
        /// <param name="separator">The separator of type and object (default is ':').</param>
        /// <param name="startIndex">The start position of the description of this object (default 0).</param>
        /// <param name="namespaces">The list of namespace.</param>
        /// <returns>The object.</returns>
        public static object ConvertToBasicObject(this string objectDescription, char separator = ':', int startIndex = 0, IList<string> namespaces = null)
        {
            // The format is "type:value", so "int: 42" gives 42. The type text runs from
            // startIndex to the first separator: "x=int:5" with startIndex 2 finds the separator
            // at 5, the length is 5 - 2 = 3, and the type text is "int". Null is returned when no
            // separator exists.
            int i = objectDescription.IndexOf(separator);
            if (i == -1) return null;
            string valueStr = objectDescription.Substring(i + 1).Trim();
            i -= startIndex;
            var typeStr = objectDescription.Substring(startIndex, i);
            Type type = ConvertToType(typeStr, namespaces);
            // Enums are parsed directly by Enum.Parse; every other type is handled by ConvertTo,
            // which throws if the type could not be resolved.
            if (type != null && type.IsEnum) return Enum.Parse(type, valueStr);
            return valueStr.ConvertTo(type, false);
        }

        /// <summary>
        /// One record per object, ctor, property or method element, or per element recognised
        /// through nameAsTag. It is filled during parsing and completed by _fillObject.
        /// </summary>
        private class _tempObjectInfo
        {
            /// <summary>
            /// Holds the built value. For ctor elements it holds the raw input string, and for
            /// method elements a string[] or a typed object[] of arguments.
            /// </summary>
            public object _obj;
            public _tempObjectInfo _parentObj;
            public string _id;
            public Type _type;
            /// <summary>
            /// Records the element kind as set during parsing: 1 object, 2 ctor, 3 property or
            /// field, 4 method.
            /// </summary>
            public int _tag;
            /// <summary>
            /// Holds the ref attribute split on '.'. The first segment is an id in the object
            /// dictionary, and later segments are members read or called in order.
            /// </summary>
            public string[] _ref;
            /// <summary>
            /// Counts object children and literal children, and becomes the length of the array
            /// built for array-typed objects.
            /// </summary>
            public int _arraylen;
            public bool _typeSpecified;
            /// <summary>
            /// Taken from the run attribute, true when the attribute is absent. When false, the
            /// property or method element is skipped while its parent is built.
            /// </summary>
            public bool _run;
            public bool _static = false;
            public string _name;
            /// <summary>
            /// Holds the children in document order: nested records and converted literal values.
            /// It is null for an empty element, which _fillObject takes to mean there is nothing to
            /// build.
            /// </summary>
            public List<object> _properties;
        }

        /// <summary>
        /// Completes objectInfo._obj and recurses into anything it depends on first, so later
        /// definitions can be referenced from earlier ones. A record with a ref resolves that
        /// reference and its member path. Otherwise its children are processed in order to create
        /// an instance, assign members and call methods. A record that already has a value is left
        /// alone.
        /// </summary>
        private static void _fillObject(_tempObjectInfo objectInfo, Dictionary<string, _tempObjectInfo> dict, MDictionary<Type, Type> extensions)
        {
            if (objectInfo._obj == null)
            {
                #region
                var refer = objectInfo._ref;
                if (refer != null)
                {
                    // An unknown id throws KeyNotFoundException. The referenced record is
                    // completed first when it has children but no value yet.
                    var refObj = dict[refer[0]];
                    if (refObj._properties != null && refObj._obj == null) _fillObject(refObj, dict, extensions);
                    switch (refObj._tag)
                    {
                        // A single-segment reference with a declared type different from the
                        // target's type is converted with ConvertTo. Otherwise the referenced
                        // instance itself is shared.
                        case 1:
                            // A path (a.b) is converted at its end, below.
                            if (refer.Length == 1 && objectInfo._type != null && !objectInfo._type.Equals(typeof(object)))
                                if (!objectInfo._type.Equals(refObj._type))
                                    objectInfo._obj = refObj._obj.ConvertTo(objectInfo._type);
                                else objectInfo._obj = refObj._obj;
                            else objectInfo._obj = refObj._obj;
                            break;
                        // A reference to a property or field record reads the member's current
                        // value from its parent's instance, not the record's stored value. A
                        // static parent has no instance, so the read goes to the static member.
                        case 3:
                            var parentObj = refObj._parentObj;
                            if (parentObj._obj == null && !parentObj._static) _fillObject(parentObj, dict, extensions);
                            var prop = parentObj._type.GetProperty(refObj._name);
                            if (prop != null) objectInfo._obj = prop.GetValue(parentObj._obj, null);
                            else objectInfo._obj = parentObj._type.GetField(refObj._name).GetValue(parentObj._obj);
                            break;
                        // A reference to a method record calls that method and keeps its return
                        // value; void methods leave the value null.
                        case 4:
                            var methodParent = refObj._parentObj;
                            if (methodParent._obj == null && !methodParent._static) _fillObject(methodParent, dict, extensions);

                            var parameters = refObj._obj as object[];
                            // Argument types come from the runtime types of the stored arguments.
                            // A string[] input also passes the object[] cast through array
                            // covariance, so all its parameter types become string.
                            var para = parameters == null ? null : parameters.Select(n => n.GetType()).ToArray();
                            var method = methodParent._type.GetMethod(refObj._name, para, true);
                            if (method == null)
                            {
                                // The method is looked up in the extension types registered for
                                // the parent's exact type, with the receiver type added to the
                                // parameter types. The parent instance is then passed as the first
                                // argument.
                                extensions.TryGetValue(methodParent._type, out var exts);//extension
                                if (exts != null)
                                {
                                    foreach (var ext in exts)
                                    {
                                        method = ext.GetMethod(refObj._name, para.AddFirst(methodParent._type), true);
                                        if (method != null) break;
                                    }
                                }
                                if (method != null)
                                {
                                    parameters = parameters.AddFirst(methodParent._obj);
                                    if (method.ReturnType.Equals(typeof(void))) method.Invoke(null, parameters, true);
                                    else objectInfo._obj = method.Invoke(null, parameters, true);
                                }
                                else throw new InvalidOperationException(StringEx.Scan(ReflectionResources.ERR_ReflectionEx_MethodNotFound, refObj._name, methodParent._type));
                            }
                            else
                            {
                                if (method.ReturnType.Equals(typeof(void))) method.Invoke(methodParent._obj, parameters, true);
                                else objectInfo._obj = method.Invoke(methodParent._obj, parameters, true);
                            }
                            break;
                    }
                    // The remaining segments are walked from the resolved head: "name" reads a
                    // property, and "name(args)" calls a method. For example, ref="list.Count"
                    // reads Count from the object with id list.
                    if (refer.Length > 1)
                    {
                        object target = objectInfo._obj;
                        Type targetType = target == null ? null : target.GetType();
                        for (int i = 1; i < refer.Length; i++)
                        {
                            var curr = refer[i].Trim();
                            if (curr[curr.Length - 1] == ')')
                            {
                                // "Add(a,b)" splits into "Add" and "a,b)", and the arguments then
                                // split on ',' and ')' into {"a","b"}. "Size()" leaves no
                                // arguments because empty entries are removed.
                                var split = curr.Split(new[] { '(' }, StringSplitOptions.RemoveEmptyEntries);
                                var param = split[1].Split(new[] { ',', ')' }, StringSplitOptions.RemoveEmptyEntries);
                                extensions.TryGetValue(targetType, out var exts);
                                // methodFound stays true only while every argument is plain text.
                                // One argument that names an id with a built object flips it,
                                // which switches to a typed method lookup.
                                var methodFound = true;
                                var paramCount = param.Length;
                                if (paramCount > 0)
                                {
                                    var objs = new object[paramCount];
                                    var types = new Type[paramCount];
                                    for (int j = 0; j < paramCount; j++)
                                    {
                                        var p = param[j];
                                        // Each argument is first looked up as an object id. A hit
                                        // with a value supplies that object and its record type;
                                        // otherwise the text itself is passed as a string.
                                        dict.TryGetValue(p, out var r);
                                        if (r != null && r._obj != null)
                                        {
                                            objs[j] = r._obj;
                                            types[j] = r._type;
                                            methodFound = false;
                                        }
                                        else
                                        {
                                            objs[j] = p;
                                            types[j] = typeof(string);
                                        }
                                    }
                                    // All-text arguments go through InvokeMethod, which converts
                                    // the strings separately for each overload. Mixed arguments
                                    // require exact type matches through GetMethod, and missing
                                    // optional parameters are then filled by Invoke.
                                    if (methodFound) target = targetType.InvokeMethod(split[0], target, param, exts);
                                    else
                                    {
                                        var invoke = targetType.GetMethod(split[0], types, true, exts);
                                        target = invoke.Invoke(target, objs, true);
                                    }
                                }
                                else
                                    target = targetType.InvokeMethod(split[0], target, param, exts);
                            }
                            else
                                target = target.GetPropertyValue(curr);
                            // The next segment is looked up on the runtime type of this step's
                            // result.
                            targetType = target == null ? null : target.GetType();
                        }
                        // A declared type that differs from the result's runtime type forces a
                        // conversion. A non-null result that cannot be converted raises the
                        // type-mismatch error; otherwise the record takes the result and its
                        // runtime type.
                        if (objectInfo._type != null && !objectInfo._type.Equals(typeof(object)) && !objectInfo._type.Equals(targetType))
                        {
                            objectInfo._obj = target.ConvertTo(objectInfo._type);
                            if (objectInfo._obj == null && target != null)
                                throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_TypeNotMatch);
                        }
                        else
                        {
                            objectInfo._obj = target;
                            objectInfo._type = targetType;
                        }
                    }
                    // Children of reference records are not processed; the reference alone
                    // supplies the value.
                    return;
                }
                #endregion
                // An element with no children keeps whatever value parsing gave it, possibly null.
                if (objectInfo._properties == null) return;
                {
                    #region
                    // Array-typed objects collect their object and literal children into a new
                    // array sized by the count made during parsing.
                    var arrayGen = objectInfo._type != null && objectInfo._type.IsArray;
                    int index = 0;
                    object instance = null;
                    if (arrayGen)
                        instance = Array.CreateInstance(objectInfo._type.GetElementType(), objectInfo._arraylen);
                    for (int i = 0; i < objectInfo._properties.Count; i++)
                    {
                        var prop = objectInfo._properties[i];
                        var member = prop as _tempObjectInfo;
                        if (member != null)
                        {
                            #region nested object

                            // Children are completed depth-first before use, so nested values
                            // exist when they are assigned to the parent.
                            if (member._obj == null) _fillObject(member, dict, extensions);
                            // Only the first child of a non-static, non-array object element can
                            // create the instance. A ctor child builds it from its arguments; any
                            // other first child causes a parameterless Activator.CreateInstance on
                            // the declared type.
                            if (i == 0 && objectInfo._tag == 1 && !arrayGen && !objectInfo._static)
                            {
                                #region constructor
                                if (member._tag == 2)
                                {
                                    bool ok = false;
                                    try
                                    {
                                        // Stored object[] arguments are tried first, letting
                                        // Activator pick a constructor by their runtime types. A
                                        // failure falls through to the string form.
                                        var paras = member._obj as object[];
                                        ok = paras != null;
                                        if (ok) instance = Activator.CreateInstance(objectInfo._type, paras);
                                    }
                                    catch
                                    {
                                        ok = false;
                                    }

                                    if (ok) continue;
                                    // The string form is split on ',' and the first constructor
                                    // with the same parameter count is used, with each piece
                                    // converted to its parameter type. For example, ctor="3,4" on
                                    // Point gives Point(3, 4). A conversion or construction
                                    // failure throws immediately instead of trying another
                                    // constructor.
                                    var constuctorpara = member._obj as string;
                                    if (constuctorpara == null) continue;
                                    var constructorParameters = constuctorpara.Split(new[] { ',' });
                                    var constructors = objectInfo._type.GetConstructors();
                                    foreach (var constructor in constructors)
                                    {
                                        try
                                        {
                                            var paraInfos = constructor.GetParameters();
                                            var needParameterCount = paraInfos.Length;
                                            if (needParameterCount == constructorParameters.Length)
                                            {
                                                var paras = new object[needParameterCount];
                                                for (int j = 0; j < needParameterCount; j++)
                                                    paras[j] = constructorParameters[j].ConvertTo(paraInfos[j].ParameterType, false);
                                                instance = Activator.CreateInstance(objectInfo._type, paras);
                                                break;
                                            }
                                        }
                                        catch
                                        {
                                            throw new InvalidOperationException();
                                        }
                                    }
                                    // The ctor child is consumed here, so it never reaches the
                                    // member switch below.
                                    continue;
                                }
                                #endregion

                                instance = Activator.CreateInstance(objectInfo._type);
                            }

                            switch (member._tag)
                            {
                                // An object child fills the next array slot. For a non-array
                                // parent it replaces the instance outright, so the last such child
                                // wins.
                                case 1://obj
                                    if (arrayGen)
                                    {
                                        (instance as Array).SetValue(member._obj, index++);
                                        continue;
                                    }
                                    else instance = member._obj;
                                    continue;
                                // A property is preferred over a field of the same name. For
                                // static objects the instance stays null, so these assignments go
                                // to static members.
                                case 3://prop
                                    {
                                        if (!member._run) continue;
                                        var p = objectInfo._type.GetProperty(member._name);
                                        if (p != null)
                                        {
                                            try
                                            {
                                                // A failed set is retried from text in the catch
                                                // below: arrays are split on ',', enums are parsed,
                                                // and anything else goes through ConvertTo. A
                                                // non-string value that fails to set is ignored.
                                                p.SetValue(instance, member._obj, null);
                                            }
                                            catch
                                            {
                                                #region basic obj set error
                                                var type = p.PropertyType;
                                                var text = member._obj as string;
                                                if (text != null)
                                                {
                                                    if (type.IsArray)
                                                    {
                                                        var argument = type.GetElementType();
                                                        var ret = text.Split(new[] { ',' });
                                                        var array = Array.CreateInstance(argument, ret.Length);
                                                        for (int j = 0; j < ret.Length; j++)
                                                            array.SetValue(ret[j].ConvertTo(argument, false), j);
                                                        p.SetValue(instance, array, null);
                                                    }
                                                    else if (type.IsEnum)
                                                    {
                                                        p.SetValue(instance, Enum.Parse(type, text), null);
                                                    }
                                                    else p.SetValue(instance, text.ConvertTo(p.PropertyType, false), null);
                                                }
                                                #endregion
                                            }
                                            continue;
                                        }

                                        {
                                            // No public property has the name, so a public field
                                            // is used with the same text-based retry rules.
                                            var f = objectInfo._type.GetField(member._name);
                                            try
                                            {
                                                f.SetValue(instance, member._obj);
                                            }
                                            catch
                                            {
                                                #region basic obj set error
                                                var type = f.FieldType;
                                                var text = member._obj as string;
                                                if (text != null)
                                                {
                                                    if (type.IsArray)
                                                    {
                                                        var argument = type.GetElementType();
                                                        var ret = text.Split(new[] { ',' });
                                                        var array = Array.CreateInstance(argument, ret.Length);
                                                        for (int j = 0; j < ret.Length; j++)
                                                            array.SetValue(ret[j].ConvertTo(argument, false), j);
                                                        f.SetValue(instance, array);
                                                    }
                                                    else if (type.IsEnum)
                                                    {
                                                        f.SetValue(instance, Enum.Parse(type, text));
                                                    }
                                                    else f.SetValue(instance, text.ConvertTo(f.FieldType, false));
                                                }
                                                #endregion
                                            }
                                            continue;
                                        }
                                    }
                                // Return values are discarded; methods run only for their effect
                                // on the instance.
                                case 4://meth
                                    {
                                        if (!member._run) continue;
                                        // With inputType, the overload is found by the converted
                                        // arguments' runtime types on the type itself only. A
                                        // method that is not found, or that throws, is silently
                                        // skipped.
                                        if (member._typeSpecified)
                                        {
                                            var parameters = member._obj as object[];
                                            // No stored arguments means the parameterless
                                            // overload, or one whose parameters are all optional.
                                            var para = parameters == null ? Type.EmptyTypes : parameters.Select(n => n.GetType()).ToArray();
                                            var meth = objectInfo._type.GetMethod(member._name, para, true);
                                            if (meth != null)
                                            {
                                                try
                                                {
                                                    meth.Invoke(instance, parameters, true);
                                                }
                                                catch
                                                {
                                                    continue;
                                                }
                                            }
                                            continue;
                                        }

                                        // Without inputType, the raw strings go to InvokeMethod.
                                        // It raises MissingMethodException when no overload fits
                                        // and lets exceptions thrown by the method escape.
                                        var parastr = member._obj as string[];
                                        objectInfo._type.InvokeMethod(member._name, instance, parastr, null);
                                        continue;
                                    }
                                default:
                                    continue;
                            }
                            #endregion
                        }

                        // Literal children fill the next array slot, or otherwise become the
                        // instance's value.
                        if (arrayGen) (instance as Array).SetValue(prop, index++);
                        else instance = prop;
                    }
                    objectInfo._obj = instance;
                    #endregion
                }
            }
        }

        /// <summary>
        /// Substitutes the user replacers first, then {app} with the application startup path and
        /// {sys} with the system directory. For example, with the replacer ("{lib}", "plugins"),
        /// "{lib}\\a.xml" becomes "plugins\\a.xml". Null or empty input gives null.
        /// </summary>
        private static string _specialStr(string str, IList<Pair<string>> replacers)
        {
            try
            {
                if (!StringEx.IsNullOrEmpty(str))
                {
                    if (replacers != null)
                    {
                        foreach (var replacer in replacers)
                            str = str.Replace(replacer.Value1, replacer.Value2);
                    }
                    str = str.Replace("{app}", Application.StartupPath).Replace("{sys}", Environment.SystemDirectory);
                    return str;
                }
                return null;
            }
            catch
            {
                // If a replacement throws, the text is returned with whatever substitutions were
                // already applied.
                return str;
            }
        }

        /// <summary>
        /// Gets an object of a type from a .NET dll.
        /// </summary>
        /// <param name="path">The path of the dll.</param>
        /// <param name="className">The full name of the type.</param>
        /// <returns>The object.</returns>
        public static object GetObject(string path, string className)
        {
            // The type is looked up by its full name in the loaded assembly and created with its
            // public parameterless constructor. An unknown name makes GetType return null, which
            // Activator then rejects.
            Assembly assembly = Assembly.LoadFrom(path);
            Type type = assembly.GetType(className);
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Gets an object of a type from a .NET dll.
        /// </summary>
        /// <param name="path">The path of the dll.</param>
        /// <param name="className">The full name of the type.</param>
        /// <param name="argus">The arguments to call the constructor.</param>
        /// <returns>The object.</returns>
        public static object GetObject(string path, string className, object[] argus)
        {
            // Activator picks the constructor that fits the runtime types of argus.
            Assembly assembly = Assembly.LoadFrom(path);
            Type type = assembly.GetType(className);
            return Activator.CreateInstance(type, argus);
        }
        


        /// <summary>
        /// Gets the object from the StreamObject (XML string) stored in a Stream.
        /// </summary>
        /// <param name="xmlStream">The Stream that stores the XML description of the object.</param>
        /// <param name="encoding">the encoding of the XML</param>
        /// <param name="references">References to objects that not defined in this XML file.</param>
        /// <returns>
        /// The object.
        /// </returns>
        public static object GetObject(this Stream xmlStream, Encoding encoding, IDictionary<string, object> references = null)
        {
            string objectName;
            // The object name is computed but discarded.
            return GetObject(xmlStream, encoding, out objectName, references);
        }

        /// <summary>
        /// Gets the object from the StreamObject (XML string) stored in a Stream.
        /// </summary>
        /// <param name="xmlStream">The Stream that stores the XML description of the object.</param>
        /// <param name="encoding">the encoding of the XML</param>
        /// <param name="objectName">The name of the object defined in the XML.</param>
        /// <param name="references">References to objects that not defined in this XML file.</param>
        /// <returns>The object.</returns>
        public static object GetObject(this Stream xmlStream, Encoding encoding, out string objectName, IDictionary<string, object> references = null)
        {
            // The reader has no XmlResolver, so external DTDs and entities are not fetched. allObj
            // collects finished records by id, and stackObj holds the open ancestors of curObjPar.
            // curObj holds the ids currently on that stack, and counter numbers records that have
            // no id.
            TextReader tr = new StreamReader(xmlStream, encoding);
            XmlTextReader xtr = new XmlTextReader(tr);
            xtr.XmlResolver = null;
            Dictionary<string, _tempObjectInfo> allObj = new Dictionary<string, _tempObjectInfo>();
            HashSet<string> curObj = new HashSet<string>();
            Stack<_tempObjectInfo> stackObj = new Stack<_tempObjectInfo>();
            _tempObjectInfo curObjPar = null;
            _tempObjectInfo root = null;
            int counter = 0;
            char delimiter = ',';
            bool nameAsTag = false;
            var namespaces = new List<string>();
            var replacers = new List<Pair<string>>();
            var extensions = new MDictionary<Type, Type>();
            while (xtr.Read())
            {
                // Text, whitespace and other nameless nodes are skipped, as is the declaration.
                // End elements keep their names and reach the closing logic below.
                if (xtr.Name.IsNullOrEmptyOrBlank() || xtr.Name == "xml") continue;
                // The root element sets the document delimiter, which must be a single character,
                // and the nameAsTag mode. It never becomes a record.
                if (xtr.Name == "ObjectDescription")//the attributes of <ObjectDescription>
                {
                    var temp = xtr.GetAttribute("delimiter");
                    if (temp != null)
                    {
                        if (temp.Length == 1) delimiter = temp[0];
                        else throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_ElementDelimiterMustBeAChar);
                    }
                    temp = xtr.GetAttribute("nameAsTag");
                    try
                    {
                        nameAsTag = StringEx.ToBoolean(temp);
                    }
                    catch
                    {
                        throw new InvalidOperationException(StringEx.Scan(ReflectionResources.ERR_ReflectionEx_ConversionFailed, "boolean"));
                    }
                    continue;
                }
                // A using element registers one of three things: a namespace for type lookup, a
                // braced text replacer with its path, or an extension class. Order matters,
                // because types named later resolve only through namespaces declared earlier.
                if (xtr.Name == "using")
                {
                    var str = xtr.GetAttribute("namespace");
                    if (str.IsNullOrEmptyOrBlank()) str = xtr.GetAttribute("ns");
                    if (!str.IsNullOrEmptyOrBlank()) namespaces.Add(str);
                    else
                    {
                        str = xtr.GetAttribute("path");//external definitions
                        if (!str.IsNullOrEmptyOrBlank())
                        {
                            var r = xtr.GetAttribute("replacer");
                            // The replacer must be written in braces, for example replacer="{lib}"
                            // path="plugins". The pair is then applied to later attribute values
                            // and element text by _specialStr.
                            if (!r.IsNullOrEmptyOrBlank() && r[0] == '{' && r[r.Length - 1] == '}') replacers.Add(new Pair<string>(r, str));
                            else throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_InvalidUsingPath);
                        }
                        else
                        {
                            str = xtr.GetAttribute("extension");//extension
                            if (str.IsNullOrEmptyOrBlank()) str = xtr.GetAttribute("ex");
                            if (!str.IsNullOrEmptyOrBlank())
                            {
                                var extType = ConvertToType(str, namespaces);
                                if (extType == null) throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_ExtensionClassNotExist);
                                var t = xtr.GetAttribute("target");
                                if (t.IsNullOrEmpty())
                                {
                                    // Without a target, each static method with at least one
                                    // parameter registers its first parameter's type. A type
                                    // already registered keeps its first extension class.
                                    var methods = extType.GetMethods();
                                    foreach (var method in methods)
                                    {
                                        if (method.IsStatic && method.GetParameters().Length > 0)
                                        {
                                            var targetType = method.GetParameters()[0].ParameterType;
                                            if (!extensions.ContainsKey(targetType)) extensions.Add(targetType, extType);
                                        }
                                    }
                                }
                                else
                                {
                                    var targetType = ConvertToType(t, namespaces);
                                    if (targetType == null) throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_TypeNotExist);
                                    extensions.Add(targetType, extType);
                                }
                            }
                        }
                    }
                    continue;
                }
                {
                    #region
                    // done marks content already consumed by ReadElementContentAsString. That call
                    // moves the reader past the end tag, so the record must be closed during this
                    // iteration.
                    int tag = 0;
                    bool done = false;
                    if (xtr.IsStartElement())
                    {
                        var nodeName = xtr.Name;
                        bool nameFound = false;
                        if (nodeName == "object") tag = 1;
                        else if (nodeName == "constructor" || nodeName == "ctor") tag = 2;
                        else if (nodeName == "property" || nodeName == "prop") tag = 3;
                        else if (nodeName == "method" || nodeName == "meth") tag = 4;
                        else tag = 0;
                        // A recognised element, or any element under nameAsTag, opens a new
                        // record, and the current one is pushed as its parent. An id already open
                        // among the ancestors is rejected.
                        if (tag > 0 || nameAsTag)//new object created
                        {
                            if (curObjPar != null)
                            {
                                if (curObj.Contains(curObjPar._id)) throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_IDNotUnique);
                                stackObj.Push(curObjPar);
                                curObj.Add(curObjPar._id);
                            }
                            var id = xtr.GetAttribute("id");
                            // An element without an id gets a generated one from counter, so every
                            // record can be stored in allObj.
                            if (id.IsNullOrEmptyOrBlank()) id = '`' + (counter++).ToString();
                            curObjPar = new _tempObjectInfo();
                            // Only non-empty elements get a child list; a null list marks a leaf.
                            if (!xtr.IsEmptyElement) curObjPar._properties = new List<Object>();
                            curObjPar._id = id;
                        }
                        nameFound = false;
                        // Under nameAsTag, a top-level name, or a name whose parent is not an
                        // object, is a type name. Inside an object it is matched to a property, or
                        // to a method including extensions. For example, <Point><X>3</X></Point>
                        // makes X an int property of Point, with 3 read from the content.
                        if (tag == 0 && nameAsTag)
                        {
                            if (stackObj.Count == 0 || stackObj.Peek()._tag != 1) { tag = 1; nameFound = true; }
                            else
                            {
                                var parent = stackObj.Peek();
                                var method = parent._type.GetProperty(nodeName);
                                if (method != null) { tag = 3; nameFound = true; curObjPar._name = nodeName; curObjPar._type = method.PropertyType; }
                                else
                                {
                                    extensions.TryGetValue(parent._type, out var exts);
                                    if (parent._type.HasMethod(nodeName, exts)) { tag = 4; nameFound = true; curObjPar._name = nodeName; }
                                    else tag = 0;
                                }
                            }
                        }
                        switch (tag)
                        {
                            case 1://<object>
                                {
                                    // The first object element becomes the root, and its value is
                                    // what GetObject returns.
                                    if (root == null) root = curObjPar;
                                    curObjPar._tag = 1;
                                    var type = nameFound ? nodeName : xtr.GetAttribute("type");
                                    if (type.IsNullOrEmptyOrBlank())
                                    {
                                        curObjPar._type = typeof(object);
                                    }
                                    else
                                    {
                                        curObjPar._type = type.ConvertToType(namespaces);
                                    }
                                    var s = xtr.GetAttribute("static");
                                    if (s.IsNullOrEmptyOrBlank()) curObjPar._static = false;
                                    else curObjPar._static = StringEx.ToBoolean(s);
                                    // A non-static object's value is taken from the first source
                                    // present, in this order: a ctor attribute, an existing path
                                    // to another XML file, a ref, a value attribute, then element
                                    // text for basic types.
                                    if (!curObjPar._static)
                                    {
                                        var constructorElem = _specialStr(xtr.GetAttribute("constructor"), replacers);
                                        if (constructorElem.IsNullOrEmptyOrBlank()) constructorElem = _specialStr(xtr.GetAttribute("ctor"), replacers);
                                        if (!constructorElem.IsNullOrEmptyOrBlank())
                                        {
                                            // The fresh list makes the synthetic ctor record child
                                            // zero, which is where _fillObject looks for a
                                            // constructor.
                                            curObjPar._properties = new List<object>();
                                            curObjPar._properties.Add(new _tempObjectInfo
                                            {
                                                _obj = constructorElem,
                                                _tag = 2
                                            });
                                        }
                                        else
                                        {
                                            var path = _specialStr(xtr.GetAttribute("path"), replacers);
                                            if (!path.IsNullOrEmpty() && File.Exists(path))
                                            {
                                                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                                                {
                                                    // The referenced file is parsed with the same
                                                    // encoding and without external references, and its
                                                    // name overwrites objectName.
                                                    curObjPar._obj = GetObject(fs, encoding, out objectName, null);
                                                }
                                            }
                                            else
                                            {
                                                var refer = xtr.GetAttribute("ref");
                                                if (!refer.IsNullOrEmptyOrBlank())
                                                {
                                                    // The external references dictionary is checked
                                                    // first with the whole ref text. Otherwise the ref
                                                    // is split into an id path, for example
                                                    // "shape.Bounds.Width" into three segments.
                                                    if (refer != null && references != null && references.ContainsKey(refer))
                                                        curObjPar._obj = references[refer];
                                                    else curObjPar._ref = refer.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                                                }
                                                else
                                                {
                                                    var value = xtr.GetAttribute("value");
                                                    if (value.IsNullOrEmpty())
                                                    {
                                                        if (curObjPar._type.IsBasicType() || (curObjPar._type.IsArray && curObjPar._type.GetElementType().IsBasicType()))
                                                        {
                                                            try
                                                            {
                                                                // Reading content fails on child elements, which is
                                                                // reported as a syntax error.
                                                                value = xtr.ReadElementContentAsString();
                                                                done = true;
                                                            }
                                                            catch
                                                            {
                                                                throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_SyntaxError);
                                                            }
                                                        }
                                                    }
                                                    if (!value.IsNullOrEmpty())
                                                    {
                                                        value = _specialStr(value, replacers);
                                                        // A char[] takes the characters literally, so "abc"
                                                        // gives {'a','b','c'}. Other arrays split on the
                                                        // document delimiter and convert each piece, so
                                                        // "1,2,3" gives an int[] of three elements.
                                                        if (curObjPar._type.IsArray)
                                                        {
                                                            var argument = curObjPar._type.GetElementType();
                                                            if (argument.Equals(typeof(char)))
                                                            {
                                                                curObjPar._obj = value.ToArray();
                                                            }
                                                            else
                                                            {
                                                                var ret = value.Split(new[] { delimiter });
                                                                var array = Array.CreateInstance(argument, ret.Length);
                                                                for (int i = 0; i < ret.Length; i++)
                                                                    array.SetValue(ret[i].ConvertTo(argument, false), i);
                                                                curObjPar._obj = array;
                                                            }
                                                        }
                                                        else curObjPar._obj = value.ConvertTo(curObjPar._type, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case 2://<ctor>
                                {
                                    // A ctor element keeps its input text as the value;
                                    // _fillObject splits it on ',' when choosing a constructor.
                                    curObjPar._tag = 2;
                                    curObjPar._type = typeof(object[]);
                                    var input = _specialStr(xtr.GetAttribute("input"), replacers);
                                    if (input.IsNullOrEmpty()) break;
                                    curObjPar._obj = input;
                                    break;
                                }
                            case 3:
                                {
                                    curObjPar._tag = 3;
                                    var t = curObjPar._type;
                                    if (!nameFound)
                                    {
                                        var pn = xtr.GetAttribute("name");
                                        if (!pn.IsNullOrEmpty()) curObjPar._name = pn;
                                        else throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_PropertyNameNotSpecified);
                                        var type = xtr.GetAttribute("type");
                                        // Without a type attribute, the type comes from the
                                        // parent's public property, so a field needs an explicit
                                        // type. A parent must be open on the stack.
                                        if (type.IsNullOrEmptyOrBlank()) t = curObjPar._type = stackObj.Peek()._type.GetPropertyType(pn);
                                        else t = curObjPar._type = type.ConvertToType(namespaces);
                                    }
                                    var s = xtr.GetAttribute("static");
                                    if (s.IsNullOrEmptyOrBlank()) curObjPar._static = false;
                                    else curObjPar._static = StringEx.ToBoolean(s);

                                    // Values are resolved the same way as for object elements: a
                                    // ref first, then a value attribute, then element text for
                                    // basic types.
                                    var refer = xtr.GetAttribute("ref");
                                    if (!refer.IsNullOrEmptyOrBlank())
                                    {
                                        if (refer != null && references != null && references.ContainsKey(refer))
                                            curObjPar._obj = references[refer];
                                        else curObjPar._ref = refer.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                                    }
                                    else
                                    {
                                        var typeArray = t.IsArray;
                                        var typeArrayEl = t.GetElementType();
                                        var value = xtr.GetAttribute("value");
                                        if (value.IsNullOrEmpty())
                                        {
                                            if (t.IsBasicType() || (typeArray && typeArrayEl.IsBasicType()))
                                            {
                                                try
                                                {
                                                    value = xtr.ReadElementContentAsString();
                                                    done = true;
                                                }
                                                catch
                                                {
                                                    throw new InvalidOperationException(ReflectionResources.ERR_ReflectionEx_SyntaxError);
                                                }
                                            }
                                        }
                                        if (!value.IsNullOrEmpty())
                                        {
                                            value = _specialStr(value, replacers);
                                            if (t.IsArray)
                                            {
                                                if (typeArrayEl.Equals(typeof(char)))
                                                {
                                                    curObjPar._obj = value.ToArray();
                                                }
                                                else
                                                {
                                                    var ret = value.Split(new[] { delimiter });
                                                    var array = Array.CreateInstance(typeArrayEl, ret.Length);
                                                    for (int i = 0; i < ret.Length; i++)
                                                        array.SetValue(ret[i].ConvertTo(typeArrayEl, false), i);
                                                    curObjPar._obj = array;
                                                }
                                            }
                                            else curObjPar._obj = value.ConvertTo(t, false);
                                        }
                                    }
                                    var str = xtr.GetAttribute("run");
                                    if (!str.IsNullOrEmpty())
                                    {
                                        // Convert.ToBoolean accepts "true" or "false" in any case;
                                        // any other text throws.
                                        curObjPar._run = Convert.ToBoolean(str);
                                        break;
                                    }
                                    curObjPar._run = true;
                                    break;
                                }
                            case 4:
                                {
                                    curObjPar._tag = 4;
                                    curObjPar._type = typeof(object[]);
                                    if (!nameFound)
                                    {
                                        var mn = xtr.GetAttribute("name");
                                        if (!mn.IsNullOrEmpty()) curObjPar._name = mn;
                                    }
                                    // inputType lists one type per input piece, split on the
                                    // document delimiter, and it needs at least as many entries as
                                    // there are inputs. For example, input="2,x" with
                                    // inputType="int,string" gives {2, "x"}.
                                    var invtp = xtr.GetAttribute("inputType");
                                    Type[] inputType = null;
                                    if (!invtp.IsNullOrEmpty())
                                    {
                                        var tpstr = invtp.Split(new[] { delimiter });
                                        var l = tpstr.Length;
                                        inputType = new Type[l];
                                        for (int i = 0; i < l; i++)
                                            inputType[i] = tpstr[i].ConvertToType(namespaces);
                                    }
                                    var input = _specialStr(xtr.GetAttribute("input"), replacers);
                                    if (!input.IsNullOrEmpty())
                                    {
                                        var inputObj = input.Split(new[] { delimiter });
                                        var inputObj2 = Array.CreateInstance(typeof(object), inputObj.Length);
                                        if (inputType != null)
                                        {
                                            for (int i = 0; i < inputObj.Length; i++)
                                                inputObj2.SetValue(inputObj[i].ConvertTo(inputType[i], false), i);
                                            curObjPar._typeSpecified = true;
                                            curObjPar._obj = inputObj2;
                                        }
                                        else
                                        {
                                            // Without inputType the pieces stay strings, and
                                            // InvokeMethod converts them later for each overload.
                                            curObjPar._obj = inputObj;
                                            curObjPar._typeSpecified = false;
                                        }
                                    }
                                    var s = xtr.GetAttribute("static");
                                    if (s.IsNullOrEmptyOrBlank()) curObjPar._static = false;
                                    else curObjPar._static = StringEx.ToBoolean(s);

                                    var str = xtr.GetAttribute("run");
                                    if (!str.IsNullOrEmpty())
                                    {
                                        curObjPar._run = Convert.ToBoolean(str);
                                        break;
                                    }
                                    curObjPar._run = true;
                                    break;
                                }
                            default:
                                {
                                    // An unrecognised element is a literal: its name is a type and
                                    // its value attribute or text is converted and added to the
                                    // current record. For example, <int>4</int> inside <object
                                    // type="int[]"> contributes 4. It must appear inside a record.
                                    var nm = xtr.Name;
                                    var val = xtr.GetAttribute("value");
                                    if (val.IsNullOrEmpty())
                                        curObjPar._properties.Add(_specialStr(xtr.ReadElementContentAsString(), replacers).ConvertTo(nm.ConvertToType(namespaces), false));
                                    else
                                        curObjPar._properties.Add(_specialStr(val, replacers).ConvertTo(nm.ConvertToType(namespaces), false));
                                    // Literals occupy array slots, so they are counted toward the
                                    // array length.
                                    if (curObjPar._type.IsArray) curObjPar._arraylen++;
                                    break;
                                }
                        }
                    }
                    // A record closes when its content was consumed, when it is a recognised empty
                    // element, or at any end element.
                    if (done || tag > 0 && xtr.IsEmptyElement || xtr.NodeType == XmlNodeType.EndElement)
                    {
                        if (curObjPar._tag > 0)
                        {
                            if (!curObjPar._id.IsNullOrEmptyOrBlank())
                                allObj.Add(curObjPar._id, curObjPar);//description has finished, add the object to the object pool
                            if (stackObj.Count > 0)
                            {
                                #region
                                // The finished record is appended to its parent's children and
                                // linked back to it, and the parent becomes current again.
                                var parObj = stackObj.Pop();
                                curObj.Remove(parObj._id);
                                parObj._properties.Add(curObjPar);
                                // Only object children take array slots; property and method
                                // children act on the instance instead.
                                if (curObjPar._tag == 1) parObj._arraylen++;
                                curObjPar._parentObj = parObj;
                                curObjPar = parObj;
                                #endregion
                            }
                            else curObjPar = null;
                        }
                    }
                    #endregion
                }
            }

            // An unclosed element leaves records on the stack and aborts the read. Only records
            // reachable from the root, or referenced by it, are built.
            if (stackObj.Count > 0) throw new InvalidOperationException();
            _fillObject(root, allObj, extensions);
            tr.Close();
            xtr.Close();
            objectName = root._name;
            // Without a name, the root's id serves as the object name, including a generated one.
            if (objectName.IsNullOrEmptyOrBlank()) objectName = root._id;
            return root._obj;//this is the result object
        }

        /// <summary>
        /// Gets the object from an XML string.
        /// </summary>
        /// <param name="xml">The XML string of the StreamObject.</param>
        /// <param name="objectName">The name of the object defined in the XML.</param>
        /// <param name="references">References to objects that not defined in this XML file.</param>
        /// <returns>The object.</returns>
        public static object GetObject(this string xml, out string objectName, IDictionary<string, object> references = null)
        {
            // The string is encoded as UTF-16 and decoded with the same encoding, so the text
            // reaches the reader unchanged.
            var enc = Encoding.Unicode;
            return GetObject(new MemoryStream(enc.GetBytes(xml)), enc, out objectName, references);
        }

        /// <summary>
        /// Gets the object from an XML string.
        /// </summary>
        /// <param name="xml">The XML string of the StreamObject.</param>
        /// <param name="references">References to objects that not defined in this XML file.</param>
        /// <returns>The object.</returns>
        public static object GetObject(this string xml, IDictionary<string, object> references = null)
        {
            var enc = Encoding.Unicode;
            string objectName;
            return GetObject(new MemoryStream(enc.GetBytes(xml)), enc, out objectName, references);
        }

        /// <summary>
        /// Gets multiple objects from an XML string.
        /// </summary>
        /// <param name="xml">The XML string of the StreamObject.</param>
        /// <param name="objectNames">The name of the object defined in the XML.</param>
        /// <param name="references">References to objects that not defined in this XML file.</param>
        /// <returns>The array of objects.</returns>
        public static object[] GetObjects(this string xml, out string[] objectNames, IDictionary<string, object> references = null)
        {
            // Each piece produced by the enumerator over the closing ObjectDescription tag is
            // parsed as an independent document. Ids do not carry across pieces, but every piece
            // sees the same references dictionary.
            var iEnum = xml.GetEnumerator("</ObjectDescription>", true);
            var objs = new List<object>();
            var names = new List<string>();
            var enc = Encoding.Unicode;
            while (iEnum.MoveNext())
            {
                string name;
                // Results and names are kept in parallel lists, so objectNames[k] names objs[k].
                objs.Add(GetObject(new MemoryStream(enc.GetBytes(iEnum.Current)), enc, out name, references));
                names.Add(name);
            }
            objectNames = names.ToArray();
            return objs.ToArray();
        }

        /// <summary>
        /// Gets multiple objects from an XML string.
        /// </summary>
        /// <param name="xml">The XML string of the StreamObject.</param>
        /// <param name="references">References to objects that not defined in this XML file.</param>
        /// <returns>The array of objects.</returns>
        public static object[] GetObjects(this string xml, IDictionary<string, object> references = null)
        {
            // This works like the overload above, except the object names are discarded.
            var iEnum = xml.GetEnumerator("</ObjectDescription>", true);
            var objs = new List<object>();
            var enc = Encoding.Unicode;
            while (iEnum.MoveNext())
            {
                string name;
                objs.Add(GetObject(new MemoryStream(enc.GetBytes(iEnum.Current)), enc, out name, references));
            }
            return objs.ToArray();
        }
    }
}
