namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// How long a registered service's instance lives.
    /// </summary>
    public enum RegistrationType
    {
        /// <summary>One instance for the container.</summary>
        Singleton,

        /// <summary>A new instance on every resolve.</summary>
        Transient,

        /// <summary>A new instance for each resolution; the services resolved with it share it.</summary>
        PerResolve,

        /// <summary>One instance per context (such as a project's container).</summary>
        ContextSpecificSingleton,

        /// <summary>A new instance each time it is asked for, as from a factory.</summary>
        Factory,

        /// <summary>One instance per lifetime scope (the container or a child locator).</summary>
        PerScope,

        /// <summary>One instance for the studio's session (kept across the projects opened in it).</summary>
        PerStudioSession,

        /// <summary>One instance for the container (the plug-in registries' name for Singleton).</summary>
        SingleInstance = Singleton,

        /// <summary>A new instance on every resolve (the plug-in registries' name for Transient).</summary>
        MultiInstance = Transient,

        /// <summary>A new instance on every resolve (the container's own name for Transient).</summary>
        InstancePerDependency = Transient,

        /// <summary>One instance that every consumer shares (the autopilot registries' name for Singleton).</summary>
        Instance = Singleton,

        /// <summary>One instance per lifetime scope (the container's own name for PerScope).</summary>
        InstancePerLifetimeScope = PerScope,

        /// <summary>A new instance on every resolve (the test automation registries' name for Transient).</summary>
        AlwaysNew = Transient,

        /// <summary>One instance for the shell domain's container (the object browser's registries name the domain that keeps it).</summary>
        InShellDomain = Singleton,

        /// <summary>One instance for the workflow domain's container (the object browser's registries name the domain that keeps it).</summary>
        InWorkflowDomain = Singleton,

        /// <summary>A new instance on every resolve (the object browser's project explorer registry's name for Transient).</summary>
        Normal = Transient,

        /// <summary>One instance for the container (the object browser's project explorer registry's name for Singleton).</summary>
        Single = Singleton,
    }
}
