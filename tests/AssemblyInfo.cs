// The window tests share Application.OpenForms, message boxes and the registry's ServicePort, so the test
// classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
