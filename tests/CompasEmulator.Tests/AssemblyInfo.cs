using Xunit;

// The program keeps its state in statics (CompasStaticVars, Authenticator.CompasUsers ...), and the tests
// that start it share its ports: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
