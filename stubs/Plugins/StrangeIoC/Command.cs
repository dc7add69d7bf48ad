// Stand-in for StrangeIoC's command extension with its signal command binder (not StrangeIoC's code).
// A bound signal's dispatch creates each command through the injector, with the payload values injected by
// their declared signal types, then runs it; a sequence waits for a retained command's Release and stops on Fail.
using System;
using System.Collections.Generic;
using strange.framework.api;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.signal.api;

namespace strange.extensions.command.api
{
	public interface ICommand
	{
		void Execute();
		void Retain();
		void Release();
		void Fail();
		void Cancel();
		bool retain { get; }
		bool cancelled { get; }
		object data { get; set; }
		int sequenceId { get; set; }
	}

	public interface ICommandBinding : IBinding
	{
		ICommandBinding To<T>();
		ICommandBinding To(object value);
		ICommandBinding InSequence();
		ICommandBinding InParallel();
		ICommandBinding Once();
		bool isSequence { get; }
		bool isOneOff { get; }
		void RemoveValue(object value);
	}

	public interface ICommandBinder
	{
		ICommandBinding Bind<T>();
		ICommandBinding Bind(object key);
		void Unbind<T>();
		void Unbind(object key);
		ICommandBinding GetBinding<T>();
		ICommandBinding GetBinding(object key);
		void ReactTo(object key, object data);
		void ReleaseCommand(ICommand command);
		void Stop(object key);
		void OnRemove();
	}
}

namespace strange.extensions.command.impl
{
	public class CommandException : Exception
	{
		public CommandExceptionType type { get; private set; }

		public CommandException(string message, CommandExceptionType exceptionType) : base(message)
		{
			type = exceptionType;
		}
	}

	public class Command : ICommand
	{
		[Inject]
		public ICommandBinder commandBinder { get; set; }

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		public object data { get; set; }
		public bool retain { get; private set; }
		public bool cancelled { get; private set; }
		public int sequenceId { get; set; }

		public virtual void Execute()
		{
			throw new CommandException(GetType().FullName + " must override Execute.", CommandExceptionType.EXECUTE_OVERRIDE);
		}

		public virtual void Retain()
		{
			retain = true;
		}

		public virtual void Release()
		{
			retain = false;
			if (commandBinder != null)
			{
				commandBinder.ReleaseCommand(this);
			}
		}

		public virtual void Fail()
		{
			if (commandBinder != null)
			{
				commandBinder.Stop(this);
			}
		}

		public virtual void Cancel()
		{
			cancelled = true;
		}
	}

	public class CommandBinding : ICommandBinding
	{
		internal readonly List<Type> commands = new List<Type>();

		public CommandBinding(object key)
		{
			this.key = key;
		}

		public object key { get; private set; }
		public object name { get { return null; } }
		public object value { get { return commands.ConvertAll(t => (object)t).ToArray(); } }
		public bool isSequence { get; private set; }
		public bool isOneOff { get; private set; }

		public ICommandBinding To<T>()
		{
			return To(typeof(T));
		}

		public ICommandBinding To(object value)
		{
			Type t = value as Type;
			if (t == null || !typeof(ICommand).IsAssignableFrom(t))
			{
				throw new CommandException("Only command types can be bound to a signal, not " + value + ".", CommandExceptionType.NULL_BINDING);
			}
			commands.Add(t);
			return this;
		}

		public ICommandBinding InSequence()
		{
			isSequence = true;
			return this;
		}

		public ICommandBinding InParallel()
		{
			isSequence = false;
			return this;
		}

		public ICommandBinding Once()
		{
			isOneOff = true;
			return this;
		}

		public void RemoveValue(object value)
		{
			commands.Remove(value as Type);
		}
	}

	public class SignalCommandBinder : ICommandBinder
	{
		sealed class Sequence
		{
			public Type[] commands;
			public List<Type> types;
			public object[] args;
			public int next;
		}

		readonly Dictionary<IBaseSignal, CommandBinding> _bindings = new Dictionary<IBaseSignal, CommandBinding>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<ICommand, Sequence> _active = new Dictionary<ICommand, Sequence>(ReferenceEqualityComparer.Instance);

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		public ICommandBinding Bind<T>()
		{
			return Bind(typeof(T));
		}

		// Binding a signal that already has commands adds to its list.
		public ICommandBinding Bind(object key)
		{
			IBaseSignal signal = ResolveSignal(key, true);
			CommandBinding binding;
			if (!_bindings.TryGetValue(signal, out binding))
			{
				binding = new CommandBinding(signal);
				_bindings[signal] = binding;
				signal.AddListener(OnSignal);
			}
			return binding;
		}

		public void Unbind<T>()
		{
			Unbind(typeof(T));
		}

		public void Unbind(object key)
		{
			IBaseSignal signal = ResolveSignal(key, false);
			if (signal != null && _bindings.Remove(signal))
			{
				signal.RemoveListener(OnSignal);
			}
		}

		public ICommandBinding GetBinding<T>()
		{
			return GetBinding(typeof(T));
		}

		public ICommandBinding GetBinding(object key)
		{
			IBaseSignal signal = ResolveSignal(key, false);
			CommandBinding binding;
			return signal != null && _bindings.TryGetValue(signal, out binding) ? binding : null;
		}

		public void ReactTo(object key, object data)
		{
			IBaseSignal signal = ResolveSignal(key, false);
			if (signal != null)
			{
				OnSignal(signal, data as object[]);
			}
		}

		public void ReleaseCommand(ICommand command)
		{
			Sequence sequence;
			if (command.retain || !_active.TryGetValue(command, out sequence))
			{
				return;
			}
			_active.Remove(command);
			if (sequence != null)
			{
				Next(sequence);
			}
		}

		// A failed command leaves the run, so the rest of its sequence never starts.
		public void Stop(object key)
		{
			ICommand command = key as ICommand;
			if (command != null)
			{
				_active.Remove(command);
			}
		}

		public void OnRemove()
		{
			foreach (IBaseSignal signal in _bindings.Keys)
			{
				signal.RemoveListener(OnSignal);
			}
		}

		IBaseSignal ResolveSignal(object key, bool bindIfMissing)
		{
			IBaseSignal signal = key as IBaseSignal;
			if (signal != null)
			{
				return signal;
			}
			Type type = key as Type;
			if (type == null || !typeof(IBaseSignal).IsAssignableFrom(type))
			{
				throw new CommandException("SignalCommandBinder keys are signal types or signal instances, not " + key + ".", CommandExceptionType.NULL_BINDING);
			}
			if (injectionBinder.GetBinding(type) == null)
			{
				if (!bindIfMissing)
				{
					return null;
				}
				injectionBinder.Bind(type).ToSingleton();
			}
			return (IBaseSignal)injectionBinder.GetInstance(type);
		}

		void OnSignal(IBaseSignal signal, object[] args)
		{
			CommandBinding binding;
			if (!_bindings.TryGetValue(signal, out binding))
			{
				return;
			}
			Type[] commands = binding.commands.ToArray();
			List<Type> types = signal.GetTypes();
			if (binding.isOneOff)
			{
				Unbind(signal);
			}
			if (binding.isSequence)
			{
				Next(new Sequence { commands = commands, types = types, args = args });
				return;
			}
			for (int i = 0; i < commands.Length; i++)
			{
				Run(commands[i], null, types, args, i);
			}
		}

		void Next(Sequence sequence)
		{
			if (sequence.next < sequence.commands.Length)
			{
				int index = sequence.next++;
				Run(sequence.commands[index], sequence, sequence.types, sequence.args, index);
			}
		}

		void Run(Type type, Sequence sequence, List<Type> types, object[] args, int index)
		{
			Dictionary<Type, object> supplied = new Dictionary<Type, object>();
			if (args != null)
			{
				for (int i = 0; i < types.Count && i < args.Length; i++)
				{
					// If two payload values share a type, this stub keeps the first and drops the
					// second without warning. StrangeIoC's SignalCommandBinder throws a
					// SignalException for that value conflict.
					supplied.TryAdd(types[i], args[i]);
				}
			}
			supplied.TryAdd(typeof(ICommandBinder), this);
			supplied.TryAdd(typeof(IInjectionBinder), injectionBinder);
			ICommand command = (ICommand)injectionBinder.injector.Instantiate(type, supplied);
			command.data = args;
			command.sequenceId = index;
			_active[command] = sequence;
			try
			{
				command.Execute();
			}
			catch
			{
				_active.Remove(command);
				throw;
			}
			if (!command.retain)
			{
				ReleaseCommand(command);
			}
		}
	}
}
