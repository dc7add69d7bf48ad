/*
 * Helpers that take a lambda such as x => x.Foo and read the member it names without running it,
 * except PropertyUtil, which compiles and runs the lambda. NameOf returns the member's name,
 * optionally spaced at capitals. MemberInfoOf returns the MemberInfo itself. TypeOf feeds NameOf's
 * unspaced name into a lookup on a runtime object and maps the member found to a type through
 * GetUnderlyingType.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Alsanor.HiddenGame.Util {

	public class NameOf<T> {
		public static string Property<TProp>(
			Expression<Func<T, TProp>> expression,
			bool addSpaceBeforeUppercaseLetter = true
		) {
			var body = expression.Body as MemberExpression;

			if (body == null)
				throw new ArgumentException("'expression' should be a member expression");

			if (addSpaceBeforeUppercaseLetter)
				return Regex.Replace(body.Member.Name, "[A-Z]", " $0").Trim();

			return body.Member.Name;
		}
	}

	public static class PropertyUtil {
		public static TProp GetProperty<TObject, TProp>(
			this TObject obj,
			Expression<Func<TObject, TProp>> propertyRefExpr
		) {
			// The expression is compiled again on each call. A null obj yields default(TProp) and
			// the lambda is not invoked.
			return obj == null ? default(TProp) : propertyRefExpr.Compile().Invoke(obj);
		}
	}

	public class MemberInfoOf<T> {
		public static MemberInfo Property<TProp>(
			Expression<Func<T, TProp>> expression
		) {
			var body = expression.Body as MemberExpression;

			if (body == null)
				throw new ArgumentException("'expression' should be a member expression");

			return body.Member;
		}
	}

	public class TypeOf<T> {
		public static Type Property<TProp>(
			object obj,
			Expression<Func<T, TProp>> expression
		) {
			string member = NameOf<T>.Property(expression, addSpaceBeforeUppercaseLetter: false);

			// The lookup uses obj's runtime type, not T, and takes the first member of that name.
			// A name with no public match gives an empty array, so the indexer throws.
			return obj.GetType().GetMember(member)[0].GetUnderlyingType();
		}
	}

	public static class ReflectionExtension {
		public static Type GetUnderlyingType(this MemberInfo member) {
			switch (member.MemberType) {
			case MemberTypes.Event:
				return ((EventInfo)member).EventHandlerType;
			case MemberTypes.Field:
				return ((FieldInfo)member).FieldType;
			case MemberTypes.Method:
				// For methods, the return type stands for the member's type.
				return ((MethodInfo)member).ReturnType;
			case MemberTypes.Property:
				return ((PropertyInfo)member).PropertyType;
			default:
				throw new ArgumentException
				(
					"Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo"
				);
			}
		}
	}
}
