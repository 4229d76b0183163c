// The tests share the HAL stand-in, the factory's static state, environment variables and the
// working directory, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
