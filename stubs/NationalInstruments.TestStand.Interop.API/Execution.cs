// Stand-in for the TestStand engine's interop: sequence contexts, steps, sequences, sequence files
// and executions, with concrete Host* classes that hosts and tests build a running sequence from.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    public interface SequenceContext
    {
        PropertyObject AsPropertyObject();
        PropertyObject Locals { get; }
        SequenceContext Root { get; }
        SequenceContext Caller { get; }
        SequenceContext Main { get; }
        int CallStackDepth { get; }
        int NextStepIndex { get; set; }
        bool GotoCleanup { get; set; }
        int StepIndex { get; }
        Step Step { get; }
        Sequence Sequence { get; }
        Execution Execution { get; }
        Engine Engine { get; }
        SequenceFile ProcessModelClient { get; }
    }

    public interface Step
    {
        string Name { get; set; }
        int StepIndex { get; }
        Sequence Sequence { get; }
        StepType StepType { get; }
        AdditionalResults AdditionalResults { get; }
        string GetRunModeEx(Execution execution);
        PropertyObject AsPropertyObject();
    }

    public interface StepType
    {
        string Name { get; }
    }

    public interface AdditionalResults
    {
        CustomResults CustomResults { get; }
    }

    public interface Sequence
    {
        string Name { get; }
        SequenceFile SequenceFile { get; }
        Step GetStep(int index, StepGroups stepGroup);
        int GetNumSteps(StepGroups stepGroup);
    }

    public interface SequenceFile
    {
        string Path { get; }
        Sequence GetSequenceByName(string sequenceName);
    }

    public interface Execution
    {
        int Id { get; }
        bool InInteractiveMode { get; }
        ExecutionThread ForegroundThread { get; }
        void Break();
        void Resume();
        void Terminate();
        PropertyObject InitTerminationMonitor();
        bool GetTerminationMonitorStatus(PropertyObject terminationMonitorData);
    }

    public class ExecutionThread
    {
        public int CallStackSize { get; set; }
    }

    /// <summary>A custom result of a step: Name and ValueToLog are expressions, as written in the step.</summary>
    public class CustomResult
    {
        public string Name { get; set; }
        public List<CustomResultElement> Elements { get; } = new List<CustomResultElement>();
    }

    public class CustomResultElement
    {
        public string ValueToLog { get; set; }
    }

    public class CustomResults : List<CustomResult>
    {
    }

    /// <summary>
    /// A running sequence's context. A context made with a caller is one call deeper and shares the
    /// caller's root, execution and engine.
    /// </summary>
    public class HostContext : SequenceContext
    {
        ContextView view;

        public HostContext(HostContext caller = null)
        {
            Caller = caller;
            Root = caller == null ? this : caller.Root;
            CallStackDepth = caller == null ? 0 : caller.CallStackDepth + 1;
            Main = CallStackDepth <= 1 ? this : caller.Main;
            Execution = caller == null ? new HostExecution() : caller.Execution;
            Engine = caller == null ? new EngineClass() : caller.Engine;
            ProcessModelClient = caller?.ProcessModelClient;
            var thread = ((HostExecution)Execution).ForegroundThread;
            thread.CallStackSize = System.Math.Max(thread.CallStackSize, CallStackDepth + 1);
        }

        public PropertyObject Locals { get; } = new PropertyNode("Locals");
        public SequenceContext Root { get; set; }
        public SequenceContext Caller { get; set; }
        public SequenceContext Main { get; set; }
        public int CallStackDepth { get; set; }
        int? nextStepIndex;

        /// <summary>The step to run next: the one after the current step unless set.</summary>
        public int NextStepIndex { get => nextStepIndex ?? StepIndex + 1; set => nextStepIndex = value; }
        public bool GotoCleanup { get; set; }
        public int StepIndex => Step?.StepIndex ?? -1;
        public Step Step { get; set; }
        public Sequence Sequence { get; set; }
        public Execution Execution { get; set; }
        public Engine Engine { get; set; }
        public SequenceFile ProcessModelClient { get; set; }

        /// <summary>A view holding Locals, Step and RunState.Root (the root context's view).</summary>
        public PropertyObject AsPropertyObject() => view ?? (view = new ContextView(this));

        class ContextView : PropertyNode
        {
            readonly HostContext context;
            readonly PropertyNode runState;

            public ContextView(HostContext context)
            {
                this.context = context;
                runState = new RunStateView(context);
            }

            /// <summary>
            /// Only Locals, Step and RunState resolve to the context's own objects here. A
            /// TestStand sequence context also carries Parameters, FileGlobals, StationGlobals and
            /// more. In this view those names give null unless they were created as children of the
            /// view itself.
            /// </summary>
            internal override PropertyNode Child(string name, bool ignoreCase)
            {
                var comparison = ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal;
                if (string.Equals(name, "Locals", comparison)) return (PropertyNode)context.Locals;
                if (string.Equals(name, "Step", comparison)) return (PropertyNode)context.Step?.AsPropertyObject();
                if (string.Equals(name, "RunState", comparison)) return runState;
                return base.Child(name, ignoreCase);
            }
        }

        class RunStateView : PropertyNode
        {
            readonly HostContext context;

            public RunStateView(HostContext context) : base("RunState")
            {
                this.context = context;
            }

            /// <summary>
            /// RunState shows only Root here. TestStand's RunState also holds Sequence, Step,
            /// Caller and other properties, which give null here unless added as children.
            /// </summary>
            internal override PropertyNode Child(string name, bool ignoreCase)
            {
                if (string.Equals(name, "Root", ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal))
                    return (PropertyNode)context.Root.AsPropertyObject();
                return base.Child(name, ignoreCase);
            }
        }
    }

    public class HostStep : Step
    {
        readonly PropertyNode node = new PropertyNode("Step");

        public HostStep(string name, string stepTypeName = "Action")
        {
            Name = name;
            StepType = new HostStepType { Name = stepTypeName };
        }

        public string Name { get; set; }
        public int StepIndex { get; set; }
        public Sequence Sequence { get; set; }
        public StepType StepType { get; set; }
        public string RunMode { get; set; } = "Normal";
        public AdditionalResults AdditionalResults { get; } = new HostAdditionalResults();
        /// <summary>
        /// The execution argument is ignored, so one RunMode is shared by every execution.
        /// TestStand's GetRunModeEx gives the step's run mode for the execution passed in.
        /// </summary>
        public string GetRunModeEx(Execution execution) => RunMode;
        /// <summary>
        /// The node starts empty and shows neither Name, StepType nor RunMode. A TestStand step's
        /// property object carries the step's built-in properties, such as Name and Result.
        /// </summary>
        public PropertyObject AsPropertyObject() => node;
    }

    public class HostStepType : StepType
    {
        public string Name { get; set; }
    }

    public class HostAdditionalResults : AdditionalResults
    {
        public CustomResults CustomResults { get; } = new CustomResults();
    }

    public class HostSequence : Sequence
    {
        readonly Dictionary<StepGroups, List<Step>> groups = new Dictionary<StepGroups, List<Step>>();

        public HostSequence(string name, HostSequenceFile sequenceFile = null)
        {
            Name = name;
            SequenceFile = sequenceFile;
            sequenceFile?.Sequences.Add(this);
        }

        public string Name { get; set; }
        public SequenceFile SequenceFile { get; set; }

        /// <summary>Appends a step to a group and gives it its index and sequence.</summary>
        public HostStep AddStep(HostStep step, StepGroups stepGroup = StepGroups.StepGroup_Main)
        {
            var steps = Steps(stepGroup);
            step.StepIndex = steps.Count;
            step.Sequence = this;
            steps.Add(step);
            return step;
        }

        List<Step> Steps(StepGroups stepGroup) =>
            groups.TryGetValue(stepGroup, out var steps) ? steps : groups[stepGroup] = new List<Step>();

        public Step GetStep(int index, StepGroups stepGroup) => Steps(stepGroup)[index];
        public int GetNumSteps(StepGroups stepGroup) => Steps(stepGroup).Count;
    }

    /// <summary>
    /// A sequence file. GetSequenceByName returns the edit-time copy of a sequence: other step
    /// objects holding the names the steps had when the copy was first asked for.
    /// </summary>
    public class HostSequenceFile : SequenceFile
    {
        readonly Dictionary<string, HostSequence> editCopies = new Dictionary<string, HostSequence>();

        public string Path { get; set; }
        public List<HostSequence> Sequences { get; } = new List<HostSequence>();

        public Sequence GetSequenceByName(string sequenceName)
        {
            if (editCopies.TryGetValue(sequenceName, out var copy)) return copy;
            var running = Sequences.FirstOrDefault(s => s.Name == sequenceName);
            if (running == null) return null;
            copy = new HostSequence(sequenceName) { SequenceFile = this };
            foreach (StepGroups group in System.Enum.GetValues(typeof(StepGroups)))
            {
                for (int i = 0; i < running.GetNumSteps(group); i++)
                {
                    var step = running.GetStep(i, group);
                    copy.AddStep(new HostStep(step.Name, step.StepType.Name), group);
                }
            }
            return editCopies[sequenceName] = copy;
        }
    }

    public class HostExecution : Execution
    {
        static readonly List<HostExecution> live = new List<HostExecution>();
        static int lastId;

        public HostExecution()
        {
            lock (live)
            {
                Id = ++lastId;
                live.Add(this);
            }
        }

        public int Id { get; }
        public bool InInteractiveMode { get; set; }
        public bool Paused { get; private set; }
        public bool Terminated { get; private set; }
        public ExecutionThread ForegroundThread { get; } = new ExecutionThread();

        /// <summary>
        /// Break and Resume only flip Paused and suspend nothing. In TestStand, Break suspends the
        /// execution's threads.
        /// </summary>
        public void Break() => Paused = true;
        public void Resume() => Paused = false;

        public void Terminate()
        {
            Terminated = true;
            lock (live)
            {
                live.Remove(this);
            }
        }

        public PropertyObject InitTerminationMonitor() => new PropertyNode("TerminationMonitor");
        public bool GetTerminationMonitorStatus(PropertyObject terminationMonitorData) => Terminated;

        internal static void TerminateAll()
        {
            HostExecution[] executions;
            lock (live)
            {
                executions = live.ToArray();
            }
            foreach (var execution in executions) execution.Terminate();
        }
    }
}
