// Working replacement of the Parse client's objects (ParseObject, subclassing attributes, ParseUser, ParseFile) over an in-memory stand-in of the game server; every task completes at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ParseClassNameAttribute : Attribute
	{
		public ParseClassNameAttribute(string className) { ClassName = className; }
		public string ClassName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class ParseFieldNameAttribute : Attribute
	{
		public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
		public string FieldName { get; private set; }
	}

	public class ParseException : Exception
	{
		public ParseException(string message) : base(message) { }
	}

	public class ParseObject
	{
		// The game server's stored objects, in the order they were first saved.
		internal static readonly List<ParseObject> Stored = new List<ParseObject>();
		static readonly Dictionary<string, Type> s_subclasses = new Dictionary<string, Type>();
		static int s_nextId;

		Dictionary<string, object> m_data = new Dictionary<string, object>();

		protected ParseObject() { ClassName = ClassNameOf(GetType()); }

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; private set; }
		public string ObjectId { get; set; }
		public DateTime? CreatedAt { get; internal set; }

		public object this[string key]
		{
			get { return m_data[key]; }
			set { m_data[key] = value; }
		}

		public bool ContainsKey(string key) { return m_data.ContainsKey(key); }

		// The stored value as T: numbers are converted, pointers become the registered subclass. Throws when missing or unconvertible.
		public T Get<T>(string key)
		{
			T result;
			if (!Convert<T>(m_data[key], out result))
				throw new InvalidCastException("Parse: '" + key + "' is not a " + typeof(T).Name);
			return result;
		}

		public bool TryGetValue<T>(string key, out T result)
		{
			object value;
			if (m_data.TryGetValue(key, out value) && Convert(value, out result)) return true;
			result = default(T);
			return false;
		}

		// Subclass properties read and write the key named by their [ParseFieldName]; a missing key reads as default.
		protected T GetProperty<T>([CallerMemberName] string propertyName = null)
		{
			T result;
			return TryGetValue(FieldName(propertyName), out result) ? result : default(T);
		}

		protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
		{
			this[FieldName(propertyName)] = value;
		}

		string FieldName(string propertyName)
		{
			PropertyInfo property = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			ParseFieldNameAttribute attribute = property != null ? property.GetCustomAttribute<ParseFieldNameAttribute>() : null;
			return attribute != null ? attribute.FieldName : propertyName;
		}

		// Stores the object (and the unsaved objects it holds) on the server.
		public Task SaveAsync()
		{
			foreach (object value in m_data.Values)
			{
				ParseObject child = value as ParseObject;
				if (child != null && child.ObjectId == null) child.SaveAsync();
			}
			if (ObjectId == null) ObjectId = (++s_nextId).ToString("D10");
			if (CreatedAt == null) CreatedAt = DateTime.UtcNow;
			int index = Stored.FindIndex(o => o.ObjectId == ObjectId);
			if (index < 0) Stored.Add(this);
			else Stored[index] = this;
			return Task.CompletedTask;
		}

		// Removes the object from the server; deleting the signed-in user signs it out.
		public Task DeleteAsync()
		{
			Stored.Remove(this);
			if (this is ParseUser) ParseUser.SignOut((ParseUser)this);
			return Task.CompletedTask;
		}

		public static T Create<T>() where T : ParseObject
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}

		// The stored object with that id, or else an empty pointer to it (of the class's subclass if there is one).
		public static ParseObject CreateWithoutData(string className, string objectId)
		{
			ParseObject stored = Stored.Find(o => o.ObjectId == objectId && o.ClassName == className);
			if (stored != null) return stored;
			Type type = SubclassOf(className);
			ParseObject pointer = type != null ? (ParseObject)Activator.CreateInstance(type, true) : new ParseObject(className);
			pointer.ObjectId = objectId;
			return pointer;
		}

		public static T CreateWithoutData<T>(string objectId) where T : ParseObject
		{
			T result;
			Convert(CreateWithoutData(ClassNameOf(typeof(T)), objectId), out result);
			return result;
		}

		internal static bool Convert<T>(object value, out T result)
		{
			result = default(T);
			if (value is T) { result = (T)value; return true; }
			if (value == null) return !typeof(T).IsValueType;
			ParseObject obj = value as ParseObject;
			if (obj != null && typeof(ParseObject).IsAssignableFrom(typeof(T)))
			{
				object same = Stored.Find(o => o.ObjectId == obj.ObjectId && o is T);
				if (same == null)
				{
					ParseObject copy = (ParseObject)Activator.CreateInstance(typeof(T), true);
					copy.ClassName = obj.ClassName;
					copy.ObjectId = obj.ObjectId;
					copy.CreatedAt = obj.CreatedAt;
					copy.m_data = obj.m_data;
					same = copy;
				}
				result = (T)same;
				return true;
			}
			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal) || target == typeof(DateTime)))
			{
				try
				{
					result = (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
				{
					return false;
				}
			}
			return false;
		}

		static string ClassNameOf(Type type)
		{
			ParseClassNameAttribute attribute = type.GetCustomAttribute<ParseClassNameAttribute>();
			return attribute != null ? attribute.ClassName : type.Name;
		}

		// The subclass named by [ParseClassName], found in the loaded assemblies.
		static Type SubclassOf(string className)
		{
			Type found;
			if (s_subclasses.TryGetValue(className, out found)) return found;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type type in types)
				{
					if (type == null || !typeof(ParseObject).IsAssignableFrom(type)) continue;
					ParseClassNameAttribute attribute = type.GetCustomAttribute<ParseClassNameAttribute>();
					if (attribute != null && attribute.ClassName == className) found = type;
				}
			}
			s_subclasses[className] = found;
			return found;
		}

		internal static void ResetServer()
		{
			Stored.Clear();
			s_nextId = 0;
		}
	}

	// The signed-in user: an anonymous user created at first use.
	[ParseClassName("_User")]
	public class ParseUser : ParseObject
	{
		static ParseUser s_current;

		public static ParseUser CurrentUser
		{
			get
			{
				if (s_current == null)
				{
					s_current = new ParseUser();
					s_current.SaveAsync();
				}
				return s_current;
			}
		}

		internal static void SignOut(ParseUser user)
		{
			if (user == s_current) s_current = null;
		}

		internal static void ResetCurrent() { s_current = null; }
	}

	public class ParseFile
	{
		// A file already on the server at that address.
		public ParseFile(string name, Uri url)
		{
			Name = name;
			Url = url;
		}

		public string Name { get; private set; }
		public Uri Url { get; private set; }
	}
}
