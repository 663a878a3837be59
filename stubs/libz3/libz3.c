/*
 * Bridge between the served Z3 package's managed wrapper (Microsoft.Z3 4.12.2, which ships no Linux native
 * library) and Debian's Z3 engine (package libz3-4, libz3.so.4). This libz3.so is what the wrapper loads
 * from beside the assemblies; every Z3 function comes from Debian's libz3.so.4, which it links to.
 * Debian's older engine lacks only the one call below, which the wrapper's Context makes on creation to
 * let objects be released from other threads; here it does nothing, and objects are released as the
 * engine always did.
 */
void Z3_enable_concurrent_dec_ref(void *context)
{
    (void)context;
}
