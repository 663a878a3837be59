/*
 * Bridge between the served Z3 package's managed wrapper (Microsoft.Z3 4.12.2, which ships no Linux native
 * library) and Debian's Z3 engine (package libz3-4, libz3.so.4). This libz3.so is what the wrapper loads
 * from beside the assemblies; every Z3 function comes from Debian's libz3.so.4, which it links to.
 * Debian's older engine lacks the call Z3_enable_concurrent_dec_ref, which the wrapper's Context makes on
 * creation, as its objects' finalizers release them (the *_dec_ref calls) from the finalizer thread while
 * the context is in use on another; the older engine must do every call of a context on one thread at a
 * time. So the releases below are kept in a list, and done on the thread that uses the context: after its
 * next Z3_inc_ref (the wrapper makes one for each term it creates), and before Z3_del_context.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdlib.h>

typedef void (*release_fn)(void *context, void *object);
struct release { release_fn fn; void *context, *object; struct release *next; };

static pthread_mutex_t releases_lock = PTHREAD_MUTEX_INITIALIZER;
static struct release *releases;

void Z3_enable_concurrent_dec_ref(void *context)
{
    (void)context;
}

static void defer(release_fn fn, void *context, void *object)
{
    struct release *r = malloc(sizeof *r);
    r->fn = fn;
    r->context = context;
    r->object = object;
    pthread_mutex_lock(&releases_lock);
    r->next = releases;
    releases = r;
    pthread_mutex_unlock(&releases_lock);
}

static void flush(void *context)
{
    struct release *mine = NULL, **p = &releases;
    pthread_mutex_lock(&releases_lock);
    while (*p) {
        struct release *r = *p;
        if (r->context == context) { *p = r->next; r->next = mine; mine = r; }
        else p = &r->next;
    }
    pthread_mutex_unlock(&releases_lock);
    while (mine) {
        struct release *r = mine;
        mine = r->next;
        r->fn(r->context, r->object);
        free(r);
    }
}

#define DEFERRED(name) \
    void name(void *context, void *object) \
    { \
        static release_fn real; \
        if (!real) real = (release_fn)dlsym(RTLD_NEXT, #name); \
        defer(real, context, object); \
    }

DEFERRED(Z3_dec_ref)
DEFERRED(Z3_apply_result_dec_ref)
DEFERRED(Z3_ast_map_dec_ref)
DEFERRED(Z3_ast_vector_dec_ref)
DEFERRED(Z3_fixedpoint_dec_ref)
DEFERRED(Z3_func_entry_dec_ref)
DEFERRED(Z3_func_interp_dec_ref)
DEFERRED(Z3_goal_dec_ref)
DEFERRED(Z3_model_dec_ref)
DEFERRED(Z3_optimize_dec_ref)
DEFERRED(Z3_param_descrs_dec_ref)
DEFERRED(Z3_params_dec_ref)
DEFERRED(Z3_probe_dec_ref)
DEFERRED(Z3_solver_dec_ref)
DEFERRED(Z3_stats_dec_ref)
DEFERRED(Z3_tactic_dec_ref)

void Z3_inc_ref(void *context, void *ast)
{
    static release_fn real;
    if (!real) real = (release_fn)dlsym(RTLD_NEXT, "Z3_inc_ref");
    real(context, ast);
    flush(context);
}

void Z3_del_context(void *context)
{
    static void (*real)(void *);
    if (!real) real = (void (*)(void *))dlsym(RTLD_NEXT, "Z3_del_context");
    flush(context);
    real(context);
}
