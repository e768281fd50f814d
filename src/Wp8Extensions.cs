/*
 * Wraps reflection members of Type and Delegate as extension methods so callers use one call form;
 * each method returns the underlying property or array unchanged.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

public static class Wp8Extensions {
    public static Type GetBaseType(this Type type) {
        return type.BaseType;
    }
    public static bool GetIsClass(this Type type) {
        return type.IsClass;
    }
    public static bool GetIsEnum(this Type type) {
        return type.IsEnum;
    }
    public static IEnumerable<Type> AllInterfaces(this Type type) {
        return type.GetInterfaces();
    }
    /// <summary>
    /// Returns only public instance and static properties, as Type.GetProperties does when given no
    /// flags.
    /// </summary>
    public static IEnumerable<PropertyInfo> AllProperties(this Type type) {
        return type.GetProperties();
    }
    public static IEnumerable<MethodInfo> AllMethods(this Type type) {
        return type.GetMethods();
    }
    public static MethodInfo MethodInfo(this Delegate del) {
        return del.Method;
    }
}
