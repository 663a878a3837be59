/*
 * Stand-in for the VNC SDK's native library (vncsdk), which no registry serves. It exports the C
 * functions that part 058's binding (EldaLio.VncSdk) calls, in the binding's form: cdecl, bool as a
 * 4-byte int, strings as UTF-8, 1 for success and 0 (or NULL) for failure with the reason in
 * vnc_getLastError().
 *
 * Done for real: data buffers; the data store (file and custom stores; Server and Viewer keep their
 * identity key there); loggers; key-symbol conversion; direct TCP listeners and connectors; and the
 * session between a Server and a Viewer over that link: identity keys with fingerprints, peer
 * verification, authentication (the security callback or the VNC password), permissions,
 * application messages, pointer, scroll and key events, friendly names, and disconnects with reason,
 * message and flags. Callbacks run on one internal event thread.
 *
 * Not rebuilt: screen capture and the remote framebuffer, the capture agent, audio, clipboard
 * transfer to the host, encryption, blacklisting and idle timeouts (their settings are only kept),
 * the cloud service (a cloud listener reports that it can't reach it), proxies, the Windows registry
 * store, and add-on codes (always refused).
 */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/socket.h>
#include <unistd.h>

#define API __attribute__((visibility("default")))

typedef int vbool;

enum { MAJOR = 1, MINOR = 13, PATCH = 0, BUILD = 13 };
enum { LEVEL_ERROR = 0, LEVEL_BASIC = 1, LEVEL_FULL = 2, LEVEL_DEBUG = 3 };
enum { PERM_KEYBOARD = 2, PERM_POINTER = 4, PERM_CLIPBOARD = 8, PERM_ALL = 0x7fffffff };
enum { STATUS_DISCONNECTED = 0, STATUS_CONNECTING = 1, STATUS_CONNECTED = 2, STATUS_DISCONNECTING = 3 };

/* ------------------------------------------------------------------------------------------ */
/* Library state                                                                               */

static pthread_mutex_t big_lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
#define LOCK() pthread_mutex_lock(&big_lock)
#define UNLOCK() pthread_mutex_unlock(&big_lock)

static __thread const char *last_error;
static int initialized;
static int cloud_system_proxy;
static char *cloud_proxy_url;
typedef void (*assertion_handler)(const char *message);
static assertion_handler assertion;

static int fail(const char *code) { last_error = code; return 0; }
static void *fail_null(const char *code) { last_error = code; return NULL; }

static char *dup_str(const char *s) { return s ? strdup(s) : NULL; }
static void set_str(char **field, const char *value) { free(*field); *field = dup_str(value); }

/* ------------------------------------------------------------------------------------------ */
/* Logger                                                                                      */

typedef struct { void (*logMessage)(void *userData, int level, const char *message); } LoggerVtable;

static enum { LOG_NONE, LOG_CUSTOM, LOG_FILE, LOG_STDERR } log_kind;
static int log_level = LEVEL_BASIC;
static const LoggerVtable *log_vtable;
static void *log_user_data;
static FILE *log_file;

static void log_msg(int level, const char *fmt, ...)
{
  if (log_kind == LOG_NONE || level > log_level) return;
  char message[512];
  va_list ap;
  va_start(ap, fmt);
  vsnprintf(message, sizeof message, fmt, ap);
  va_end(ap);
  if (log_kind == LOG_CUSTOM) log_vtable->logMessage(log_user_data, level, message);
  else {
    FILE *out = log_kind == LOG_FILE ? log_file : stderr;
    fprintf(out, "vncsdk[%d]: %s\n", level, message);
    fflush(out);
  }
}

static void close_logger(void)
{
  if (log_kind == LOG_FILE) fclose(log_file);
  log_kind = LOG_NONE;
  log_file = NULL;
}

API void vnc_Logger_setLevel(int level) { LOCK(); log_level = level; UNLOCK(); }

API int vnc_Logger_createCustomLogger(const LoggerVtable *vtable, void *userData)
{
  if (!vtable || !vtable->logMessage) return fail("InvalidArgument");
  LOCK();
  close_logger();
  log_kind = LOG_CUSTOM;
  log_vtable = vtable;
  log_user_data = userData;
  UNLOCK();
  return 1;
}

API int vnc_Logger_createFileLogger(const char *path)
{
  FILE *f = fopen(path, "a");
  if (!f) return fail("FileError");
  LOCK();
  close_logger();
  log_kind = LOG_FILE;
  log_file = f;
  UNLOCK();
  return 1;
}

API void vnc_Logger_createStderrLogger(void) { LOCK(); close_logger(); log_kind = LOG_STDERR; UNLOCK(); }

API void vnc_Logger_destroyLogger(void) { LOCK(); close_logger(); UNLOCK(); }

/* ------------------------------------------------------------------------------------------ */
/* Data buffers                                                                                */

typedef struct { int size; unsigned char data[]; } DataBuffer;

static DataBuffer *buffer_new(const void *data, int size)
{
  DataBuffer *b = malloc(sizeof(DataBuffer) + (size > 0 ? size : 0));
  b->size = size;
  if (size > 0 && data) memcpy(b->data, data, size);
  return b;
}

API DataBuffer *vnc_DataBuffer_create(const void *data, int sizeBytes)
{
  if (sizeBytes < 0 || (!data && sizeBytes > 0)) return fail_null("InvalidArgument");
  return buffer_new(data, sizeBytes);
}

API void vnc_DataBuffer_destroy(DataBuffer *self) { free(self); }

API const void *vnc_DataBuffer_getData(const DataBuffer *self, int *sizeBytes)
{
  *sizeBytes = self->size;
  return self->data;
}

/* ------------------------------------------------------------------------------------------ */
/* Data store                                                                                  */

typedef struct {
  void (*put)(void *userData, const char *key, const DataBuffer *value);
  DataBuffer *(*get)(void *userData, const char *key);
} StoreVtable;

static enum { STORE_NONE, STORE_CUSTOM, STORE_FILE } store_kind;
static const StoreVtable *store_vtable;
static void *store_user_data;
static char *store_path;

/* The file store keeps one "key=hex" line per entry. */
static char *file_read_all(const char *path)
{
  FILE *f = fopen(path, "r");
  if (!f) return strdup("");
  fseek(f, 0, SEEK_END);
  long n = ftell(f);
  fseek(f, 0, SEEK_SET);
  char *text = malloc(n + 1);
  size_t got = fread(text, 1, n, f);
  text[got] = 0;
  fclose(f);
  return text;
}

static DataBuffer *file_store_get(const char *key)
{
  char *text = file_read_all(store_path);
  size_t keylen = strlen(key);
  DataBuffer *result = NULL;
  for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n")) {
    if (strncmp(line, key, keylen) || line[keylen] != '=') continue;
    const char *hex = line + keylen + 1;
    int size = (int)strlen(hex) / 2;
    result = buffer_new(NULL, size);
    for (int i = 0; i < size; i++) {
      unsigned v;
      sscanf(hex + 2 * i, "%2x", &v);
      result->data[i] = (unsigned char)v;
    }
    break;
  }
  free(text);
  return result;
}

static int file_store_put(const char *key, const unsigned char *data, int size)
{
  char *text = file_read_all(store_path);
  size_t keylen = strlen(key);
  char tmp[4096];
  snprintf(tmp, sizeof tmp, "%s.tmp", store_path);
  FILE *f = fopen(tmp, "w");
  if (!f) { free(text); return 0; }
  for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n"))
    if (strncmp(line, key, keylen) || line[keylen] != '=') fprintf(f, "%s\n", line);
  fprintf(f, "%s=", key);
  for (int i = 0; i < size; i++) fprintf(f, "%02x", data[i]);
  fprintf(f, "\n");
  fclose(f);
  free(text);
  return rename(tmp, store_path) == 0;
}

static DataBuffer *store_get(const char *key)
{
  if (store_kind == STORE_FILE) return file_store_get(key);
  if (store_kind == STORE_CUSTOM) {
    DataBuffer *owned = store_vtable->get(store_user_data, key);
    return owned ? buffer_new(owned->data, owned->size) : NULL;
  }
  return NULL;
}

static void store_put(const char *key, const unsigned char *data, int size)
{
  if (store_kind == STORE_FILE) {
    if (!file_store_put(key, data, size)) log_msg(LEVEL_ERROR, "Data store: can't write %s", store_path);
  } else if (store_kind == STORE_CUSTOM) {
    DataBuffer *value = buffer_new(data, size);
    store_vtable->put(store_user_data, key, value);
    free(value);
  }
}

API int vnc_DataStore_createCustomStore(const StoreVtable *vtable, void *userData)
{
  if (!vtable || !vtable->put || !vtable->get) return fail("InvalidArgument");
  LOCK();
  store_kind = STORE_CUSTOM;
  store_vtable = vtable;
  store_user_data = userData;
  UNLOCK();
  return 1;
}

API int vnc_DataStore_createFileStore(const char *path)
{
  FILE *f = fopen(path, "a");
  if (!f) return fail("DataStoreError");
  fclose(f);
  LOCK();
  set_str(&store_path, path);
  store_kind = STORE_FILE;
  UNLOCK();
  return 1;
}

API int vnc_DataStore_createRegistryStore(const char *registryPath)
{
  (void)registryPath;
  return fail("UnsupportedPlatform");
}

API void vnc_DataStore_destroyStore(void) { LOCK(); store_kind = STORE_NONE; UNLOCK(); }

/* An identity key is made once and kept in the data store (only in memory when there is none). */
static DataBuffer *identity_key(const char *name)
{
  DataBuffer *key = store_get(name);
  if (key && key->size > 0) return key;
  free(key);
  unsigned char bytes[32];
  FILE *r = fopen("/dev/urandom", "r");
  if (!r || fread(bytes, 1, sizeof bytes, r) != sizeof bytes)
    for (size_t i = 0; i < sizeof bytes; i++) bytes[i] = (unsigned char)rand();
  if (r) fclose(r);
  store_put(name, bytes, sizeof bytes);
  return buffer_new(bytes, sizeof bytes);
}

static uint64_t key_hash(const DataBuffer *key)
{
  uint64_t h = 1469598103934665603ULL;
  for (int i = 0; i < key->size; i++) { h ^= key->data[i]; h *= 1099511628211ULL; }
  return h;
}

static void hex_fingerprint(const DataBuffer *key, char out[24])
{
  uint64_t h = key_hash(key);
  for (int i = 0; i < 8; i++) sprintf(out + 3 * i, "%02x%s", (unsigned)(h >> (56 - 8 * i)) & 0xff, i < 7 ? "-" : "");
}

static void catchphrase_fingerprint(const DataBuffer *key, char out[64])
{
  static const char *words[16] = { "amber", "basil", "cedar", "delta", "ember", "fjord", "glade", "haven",
                                   "ivory", "juniper", "kestrel", "lagoon", "meadow", "nectar", "orchid", "prairie" };
  uint64_t h = key_hash(key);
  snprintf(out, 64, "%s %s %s %s", words[h & 15], words[(h >> 4) & 15], words[(h >> 8) & 15], words[(h >> 12) & 15]);
}

/* ------------------------------------------------------------------------------------------ */
/* Objects                                                                                     */

typedef struct { int bpp, depth, bigEndian, redMax, greenMax, blueMax, redShift, greenShift, blueShift; } PixelFormat;
static const PixelFormat rgb888 = { 32, 24, 0, 255, 255, 255, 16, 8, 0 };

enum { KIND_SERVER = 1, KIND_VIEWER = 2 };
/* A connection handler, messaging, annotation or display manager: a part of its Server or Viewer. */
typedef struct { int kind; void *owner; } Part;

typedef struct { void (*started)(void *, void *server, void *conn); void (*ended)(void *, void *server, void *conn); } ServerConnectionVtable;
typedef struct {
  vbool (*verifyPeer)(void *, void *server, void *conn, const char *hexFingerprint, const DataBuffer *rsaPublic);
  vbool (*isUserNameRequired)(void *, void *server, void *conn);
  vbool (*isPasswordRequired)(void *, void *server, void *conn);
  int (*authenticateUser)(void *, void *server, void *conn, const char *user, const char *password);
} SecurityVtable;
typedef struct {
  vbool (*pointerEvent)(void *, void *server, int x, int y, int buttonMask, vbool isRelative);
  vbool (*keyEvent)(void *, void *server, int keysym, vbool down);
} InputEventsVtable;
typedef struct { void (*started)(void *, void *server); void (*stopped)(void *, void *server); } AgentVtable;
typedef struct { void (*received)(void *, void *manager, void *sender, const DataBuffer *buffer); } MessagingVtable;
typedef struct { void (*connecting)(void *, void *viewer); void (*connected)(void *, void *viewer); void (*disconnected)(void *, void *viewer, const char *reason, int flags); } ViewerConnectionVtable;
typedef struct { void (*sizeChanged)(void *, void *viewer, int w, int h); void (*updated)(void *, void *viewer, int x, int y, int w, int h); } FramebufferVtable;
typedef struct { void (*clipboardChanged)(void *, void *viewer, const char *text); void (*nameChanged)(void *, void *viewer, const char *name); } ServerEventVtable;
typedef struct { void (*pos)(void *, void *viewer, int x, int y, vbool local); void (*imageChanged)(void *, void *viewer, int x, int y, int w, int h); } ServerPointerVtable;
typedef struct { void (*request)(void *, void *viewer, vbool needUser, vbool needPasswd); void (*cancel)(void *, void *viewer); } AuthenticationVtable;
typedef struct { void (*verify)(void *, void *viewer, const char *hex, const char *catchphrase, const DataBuffer *rsaPublic); void (*cancel)(void *, void *viewer); } PeerVerificationVtable;
typedef struct { vbool (*filter)(void *, void *listener, const char *ip, int port); } DirectListenerVtable;
typedef struct { void (*failed)(void *, void *listener, const char *error, int retry); vbool (*filter)(void *, void *listener, const char *peer); void (*statusChanged)(void *, void *listener, int status); } CloudListenerVtable;

#define CALLBACK(T) struct { const T *vt; void *ud; }

typedef struct Server Server;
typedef struct Viewer Viewer;

typedef struct Conn {
  int fd;
  int kind; /* KIND_SERVER: the server's end; KIND_VIEWER: the viewer's end */
  Server *server;
  Viewer *viewer;
  char peer[72];
  int connecting; /* non-blocking connect in progress */
  int connect_error;
  int started;    /* server's end: authenticated, ConnectionStarted given */
  int perms;
  int closing;    /* shut down once the write queue is empty */
  DataBuffer *peer_key;
  unsigned char *rbuf, *wbuf;
  size_t rlen, rcap, wlen, wcap;
  int dead;
  struct Conn *next;
} Conn;

/* The parts come after a first field, so that no part has its owner's address. */
struct Server {
  int dead;
  Part handler, messaging, annotation, display;
  CALLBACK(ServerConnectionVtable) connection_cb;
  CALLBACK(SecurityVtable) security_cb;
  CALLBACK(InputEventsVtable) input_cb;
  CALLBACK(AgentVtable) agent_cb;
  CALLBACK(MessagingVtable) messaging_cb;
  char *agent_path, *friendly_name, *vnc_password;
  int encryption, idle_timeout, capture_method, audio, blacklist_threshold, blacklist_timeout;
  DataBuffer *key;
  Server *next;
};

typedef struct { int code, keysym; } PressedKey;

struct Viewer {
  int dead;
  Part handler, messaging, annotation, display;
  CALLBACK(ViewerConnectionVtable) connection_cb;
  CALLBACK(FramebufferVtable) framebuffer_cb;
  CALLBACK(ServerEventVtable) server_event_cb;
  CALLBACK(ServerPointerVtable) server_pointer_cb;
  CALLBACK(AuthenticationVtable) authentication_cb;
  CALLBACK(PeerVerificationVtable) peer_verification_cb;
  CALLBACK(MessagingVtable) messaging_cb;
  int status;
  Conn *conn;
  int notify_connecting, verify_pending, verified, auth_queued, auth_pending, need_user, need_passwd;
  const char *close_reason; /* why the current connection is ending, if known */
  char *close_message;
  int close_flags;
  char *disconnect_reason, *disconnect_message;
  unsigned char *fb;
  int fb_width, fb_height, fb_stride;
  PixelFormat fb_pf, pointer_pf;
  DataBuffer *fb_rect, *pointer_image;
  int pointer_period, pointer_x, pointer_y, picture_quality, encryption, audio, single_sign_on;
  PressedKey keys[64];
  int nkeys;
  DataBuffer *key;
  Viewer *next;
};

typedef struct Listener {
  int fds[8];
  int nfds;
  Part *handler;
  CALLBACK(DirectListenerVtable) cb;
  int dead;
  struct Listener *next;
} Listener;

typedef struct CloudListener {
  Part *handler;
  CALLBACK(CloudListenerVtable) cb;
  int reported;
  int dead;
  double created; /* monotonic seconds: the cloud's failure comes a moment after creation, as a network's would */
  struct CloudListener *next;
} CloudListener;

typedef struct { int system_proxy; char *proxy_url; } Connector;

static Server *servers;
static Viewer *viewers;
static Conn *conns;
static Listener *listeners;
static CloudListener *cloud_listeners;

/* Objects are unlinked at once but freed by the event thread between two rounds, so a pointer it
   holds during a round (or a callback in progress) stays valid. */
typedef struct Garbage { void *ptr; void (*release)(void *); struct Garbage *next; } Garbage;
static Garbage *garbage;

static void defer_free(void *ptr, void (*release)(void *))
{
  Garbage *g = malloc(sizeof *g);
  g->ptr = ptr;
  g->release = release;
  g->next = garbage;
  garbage = g;
}

#define UNLINK(head, T, obj)                                                 \
  do {                                                                       \
    for (T **pp = &(head); *pp; pp = &(*pp)->next)                           \
      if (*pp == (obj)) { *pp = (obj)->next; break; }                        \
  } while (0)

/* ------------------------------------------------------------------------------------------ */
/* Event thread                                                                                */

static int wake_pipe[2] = { -1, -1 };
static pthread_t event_thread;
static int event_thread_started;
static void *event_loop(void *arg);

static void wake(void)
{
  if (wake_pipe[1] >= 0) { ssize_t n = write(wake_pipe[1], "x", 1); (void)n; }
}

static void start_event_thread(void)
{
  if (event_thread_started) return;
  if (pipe2(wake_pipe, O_NONBLOCK | O_CLOEXEC) != 0) return;
  pthread_create(&event_thread, NULL, event_loop, NULL);
  pthread_detach(event_thread);
  event_thread_started = 1;
}

/* ------------------------------------------------------------------------------------------ */
/* Wire frames: type (1 byte), payload length (4 bytes, big-endian), payload.                  */
/* I identity key, A authentication request, R authentication response, O accepted (name),     */
/* N friendly name, M application message, P pointer, K key, C clipboard text, D disconnect.   */

static void flush_conn(Conn *c)
{
  while (c->wlen > 0) {
    ssize_t n = send(c->fd, c->wbuf, c->wlen, MSG_NOSIGNAL | MSG_DONTWAIT);
    if (n <= 0) {
      if (n < 0 && (errno == EAGAIN || errno == EWOULDBLOCK)) return;
      c->wlen = 0; /* the peer is gone: the read side sees it */
      break;
    }
    memmove(c->wbuf, c->wbuf + n, c->wlen - n);
    c->wlen -= n;
  }
  if (c->closing) shutdown(c->fd, SHUT_RDWR);
}

static void send_frame(Conn *c, char type, const void *payload, size_t len)
{
  if (c->dead || c->closing || c->connecting) return;
  size_t need = c->wlen + 5 + len;
  if (need > c->wcap) { c->wcap = need * 2; c->wbuf = realloc(c->wbuf, c->wcap); }
  unsigned char *p = c->wbuf + c->wlen;
  p[0] = (unsigned char)type;
  p[1] = (unsigned char)(len >> 24); p[2] = (unsigned char)(len >> 16); p[3] = (unsigned char)(len >> 8); p[4] = (unsigned char)len;
  if (len) memcpy(p + 5, payload, len);
  c->wlen = need;
  flush_conn(c);
  if (c->wlen > 0) wake();
}

static void put_int(unsigned char *p, int v) { p[0] = (unsigned char)(v >> 24); p[1] = (unsigned char)(v >> 16); p[2] = (unsigned char)(v >> 8); p[3] = (unsigned char)v; }
static int get_int(const unsigned char *p) { return (int)((uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3]); }

static void send_disconnect(Conn *c, const char *reason, const char *message, int flags)
{
  size_t rl = strlen(reason), ml = strlen(message ? message : "");
  unsigned char *p = malloc(4 + rl + 1 + ml + 1);
  put_int(p, flags);
  memcpy(p + 4, reason, rl + 1);
  memcpy(p + 5 + rl, message ? message : "", ml + 1);
  send_frame(c, 'D', p, 4 + rl + 1 + ml + 1);
  free(p);
}

/* Ends a connection once what is queued has been sent; the event thread then closes it. */
static void end_conn(Conn *c)
{
  if (c->dead || c->closing) return;
  c->closing = 1;
  flush_conn(c);
  wake();
}

static void release_conn(void *p)
{
  Conn *c = p;
  free(c->rbuf);
  free(c->wbuf);
  free(c->peer_key);
  free(c);
}

static void fire_viewer_disconnected(Viewer *v, const char *reason, int flags);

/* Closes the socket and tells the owner; nothing is told to an owner that is being destroyed. */
static void close_conn(Conn *c, const char *reason)
{
  if (c->dead) return;
  c->dead = 1;
  close(c->fd);
  UNLINK(conns, Conn, c);
  defer_free(c, release_conn);
  if (c->kind == KIND_SERVER) {
    Server *s = c->server;
    log_msg(LEVEL_BASIC, "Server: connection from %s ended", c->peer);
    if (c->started && !s->dead && s->connection_cb.vt && s->connection_cb.vt->ended)
      s->connection_cb.vt->ended(s->connection_cb.ud, s, c);
    c->started = 0;
  } else {
    Viewer *v = c->viewer;
    if (v->conn != c) return;
    v->conn = NULL;
    if (!v->dead) log_msg(LEVEL_BASIC, "Viewer: connection to %s ended (%s)", c->peer, v->close_reason ? v->close_reason : reason);
    if (!v->dead) fire_viewer_disconnected(v, v->close_reason ? v->close_reason : reason, v->close_flags);
  }
}

static Conn *new_conn(int fd, int kind, void *owner, const char *peer)
{
  Conn *c = calloc(1, sizeof *c);
  c->fd = fd;
  c->kind = kind;
  if (kind == KIND_SERVER) c->server = owner; else c->viewer = owner;
  snprintf(c->peer, sizeof c->peer, "%s", peer);
  c->next = conns;
  conns = c;
  return c;
}

static void format_peer(const struct sockaddr *sa, char *ip, size_t iplen, int *port, char *peer, size_t peerlen)
{
  if (sa->sa_family == AF_INET6) {
    const struct sockaddr_in6 *a = (const void *)sa;
    inet_ntop(AF_INET6, &a->sin6_addr, ip, iplen);
    *port = ntohs(a->sin6_port);
    snprintf(peer, peerlen, "[%s]:%d", ip, *port);
  } else {
    const struct sockaddr_in *a = (const void *)sa;
    inet_ntop(AF_INET, &a->sin_addr, ip, iplen);
    *port = ntohs(a->sin_port);
    snprintf(peer, peerlen, "%s:%d", ip, *port);
  }
}

/* ------------------------------------------------------------------------------------------ */
/* Server's end of a session                                                                   */

static void server_reject(Conn *c, const char *reason)
{
  log_msg(LEVEL_BASIC, "Server: connection from %s refused (%s)", c->peer, reason);
  send_disconnect(c, reason, "", 0);
  end_conn(c);
}

static void server_on_frame(Conn *c, char type, const unsigned char *p, size_t len)
{
  Server *s = c->server;
  if (type == 'I' && !c->peer_key) {
    c->peer_key = buffer_new(p, (int)len);
    int need_user, need_passwd;
    if (s->security_cb.vt) {
      const SecurityVtable *vt = s->security_cb.vt;
      char hex[24];
      hex_fingerprint(c->peer_key, hex);
      if (vt->verifyPeer && !vt->verifyPeer(s->security_cb.ud, s, c, hex, c->peer_key)) { server_reject(c, "PeerVerificationRejected"); return; }
      if (c->dead || c->closing) return;
      need_user = vt->isUserNameRequired ? vt->isUserNameRequired(s->security_cb.ud, s, c) != 0 : 1;
      need_passwd = vt->isPasswordRequired ? vt->isPasswordRequired(s->security_cb.ud, s, c) != 0 : 1;
    } else if (s->vnc_password) {
      need_user = 0;
      need_passwd = 1;
    } else {
      server_reject(c, "AuthenticationFailure");
      return;
    }
    unsigned char req[2] = { (unsigned char)need_user, (unsigned char)need_passwd };
    send_frame(c, 'A', req, 2);
  } else if (type == 'R' && c->peer_key && !c->started) {
    const char *user = len ? (const char *)p : "";
    const char *passwd = len > strlen(user) + 1 ? user + strlen(user) + 1 : "";
    int perms;
    if (s->security_cb.vt) perms = s->security_cb.vt->authenticateUser(s->security_cb.ud, s, c, user, passwd);
    else perms = s->vnc_password && strcmp(passwd, s->vnc_password) == 0 ? PERM_ALL : 0;
    if (c->dead || c->closing) return;
    if (perms == 0) { server_reject(c, "AuthenticationFailure"); return; }
    c->perms = perms;
    c->started = 1;
    send_frame(c, 'O', s->friendly_name, strlen(s->friendly_name) + 1);
    log_msg(LEVEL_BASIC, "Server: connection from %s started", c->peer);
    if (s->connection_cb.vt && s->connection_cb.vt->started) s->connection_cb.vt->started(s->connection_cb.ud, s, c);
  } else if (!c->started) {
    return;
  } else if (type == 'M') {
    if (s->messaging_cb.vt && s->messaging_cb.vt->received) {
      DataBuffer *b = buffer_new(p, (int)len);
      s->messaging_cb.vt->received(s->messaging_cb.ud, &s->messaging, c, b);
      free(b);
    }
  } else if (type == 'P' && len == 13) {
    if ((c->perms & PERM_POINTER) && s->input_cb.vt && s->input_cb.vt->pointerEvent)
      s->input_cb.vt->pointerEvent(s->input_cb.ud, s, get_int(p), get_int(p + 4), get_int(p + 8), p[12]);
  } else if (type == 'K' && len == 5) {
    if ((c->perms & PERM_KEYBOARD) && s->input_cb.vt && s->input_cb.vt->keyEvent)
      s->input_cb.vt->keyEvent(s->input_cb.ud, s, get_int(p), p[4]);
  } else if (type == 'C') {
    if (c->perms & PERM_CLIPBOARD) log_msg(LEVEL_FULL, "Server: clipboard text from %s (no host clipboard here)", c->peer);
  }
}

/* ------------------------------------------------------------------------------------------ */
/* Viewer's end of a session                                                                   */

static void fire_viewer_disconnected(Viewer *v, const char *reason, int flags)
{
  int was_verifying = v->verify_pending, was_authenticating = v->auth_pending;
  v->status = STATUS_DISCONNECTED;
  set_str(&v->disconnect_reason, reason);
  set_str(&v->disconnect_message, v->close_message);
  v->verify_pending = v->verified = v->auth_queued = v->auth_pending = v->notify_connecting = 0;
  v->close_reason = NULL;
  set_str(&v->close_message, NULL);
  v->close_flags = 0;
  v->nkeys = 0;
  if (was_verifying && v->peer_verification_cb.vt && v->peer_verification_cb.vt->cancel)
    v->peer_verification_cb.vt->cancel(v->peer_verification_cb.ud, v);
  if (was_authenticating && v->authentication_cb.vt && v->authentication_cb.vt->cancel)
    v->authentication_cb.vt->cancel(v->authentication_cb.ud, v);
  if (v->connection_cb.vt && v->connection_cb.vt->disconnected)
    v->connection_cb.vt->disconnected(v->connection_cb.ud, v, reason, flags);
}

/* The viewer ends its own connection, telling the server why. */
static void viewer_end(Viewer *v, const char *reason)
{
  Conn *c = v->conn;
  if (!c || c->closing) return;
  v->close_reason = reason;
  v->status = STATUS_DISCONNECTING;
  if (c->connecting) { c->closing = 1; wake(); return; }
  send_disconnect(c, reason, "", 0);
  end_conn(c);
}

static void viewer_request_credentials(Viewer *v)
{
  v->auth_queued = 0;
  if (!v->need_user && !v->need_passwd) { send_frame(v->conn, 'R', "\0", 2); return; }
  if (!v->authentication_cb.vt) { viewer_end(v, "AuthenticationFailure"); return; }
  v->auth_pending = 1;
  v->authentication_cb.vt->request(v->authentication_cb.ud, v, v->need_user, v->need_passwd);
}

static void viewer_on_frame(Conn *c, char type, const unsigned char *p, size_t len)
{
  Viewer *v = c->viewer;
  if (type == 'I' && !c->peer_key) {
    c->peer_key = buffer_new(p, (int)len);
    if (v->peer_verification_cb.vt) {
      char hex[24], phrase[64];
      hex_fingerprint(c->peer_key, hex);
      catchphrase_fingerprint(c->peer_key, phrase);
      v->verify_pending = 1;
      v->peer_verification_cb.vt->verify(v->peer_verification_cb.ud, v, hex, phrase, c->peer_key);
    } else {
      v->verified = 1;
    }
  } else if (type == 'A' && len == 2) {
    v->need_user = p[0];
    v->need_passwd = p[1];
    v->auth_queued = 1;
    if (v->verified) viewer_request_credentials(v);
  } else if (type == 'O') {
    v->status = STATUS_CONNECTED;
    log_msg(LEVEL_BASIC, "Viewer: connected to %s", c->peer);
    if (v->connection_cb.vt && v->connection_cb.vt->connected) v->connection_cb.vt->connected(v->connection_cb.ud, v);
    if (v->conn == c && len > 1 && v->server_event_cb.vt && v->server_event_cb.vt->nameChanged)
      v->server_event_cb.vt->nameChanged(v->server_event_cb.ud, v, (const char *)p);
  } else if (type == 'N' && len > 0) {
    if (v->server_event_cb.vt && v->server_event_cb.vt->nameChanged)
      v->server_event_cb.vt->nameChanged(v->server_event_cb.ud, v, (const char *)p);
  } else if (type == 'M') {
    if (v->messaging_cb.vt && v->messaging_cb.vt->received) {
      DataBuffer *b = buffer_new(p, (int)len);
      v->messaging_cb.vt->received(v->messaging_cb.ud, &v->messaging, c, b);
      free(b);
    }
  } else if (type == 'D' && len >= 6) {
    const char *reason = (const char *)p + 4;
    v->close_flags = get_int(p);
    v->close_reason = strcmp(reason, "AuthenticationFailure") == 0 ? "AuthenticationFailure"
                    : strcmp(reason, "PeerVerificationRejected") == 0 ? "PeerVerificationRejected" : "ServerDisconnected";
    set_str(&v->close_message, reason + strlen(reason) + 1);
    v->status = STATUS_DISCONNECTING;
  }
}

/* ------------------------------------------------------------------------------------------ */
/* Handing a TCP connection to a Server or Viewer                                              */

static void conn_established(Conn *c)
{
  if (c->kind == KIND_SERVER) send_frame(c, 'I', c->server->key->data, c->server->key->size);
  else send_frame(c, 'I', c->viewer->key->data, c->viewer->key->size);
}

/* Returns the new connection, or NULL when the handler can't take one (the socket is then closed). */
static Conn *attach(Part *handler, int fd, const char *peer, int connecting)
{
  if (!handler) { close(fd); return NULL; }
  if (handler->kind == KIND_SERVER) {
    Conn *c = new_conn(fd, KIND_SERVER, handler->owner, peer);
    c->connecting = connecting;
    log_msg(LEVEL_BASIC, "Server: connection %s %s", connecting ? "to" : "from", peer);
    return c;
  }
  Viewer *v = handler->owner;
  if (v->conn) { log_msg(LEVEL_BASIC, "Viewer: busy, connection with %s refused", peer); close(fd); return NULL; }
  Conn *c = new_conn(fd, KIND_VIEWER, v, peer);
  c->connecting = connecting;
  v->conn = c;
  v->status = STATUS_CONNECTING;
  v->notify_connecting = 1;
  v->close_reason = NULL;
  set_str(&v->disconnect_reason, NULL);
  set_str(&v->disconnect_message, NULL);
  return c;
}

static void handle_conn(Conn *c, short revents)
{
  if (c->connecting) {
    int err = 0;
    socklen_t len = sizeof err;
    getsockopt(c->fd, SOL_SOCKET, SO_ERROR, &err, &len);
    if (err) { log_msg(LEVEL_BASIC, "Connection to %s failed: %s", c->peer, strerror(err)); close_conn(c, "ConnectionFailed"); return; }
    if (!(revents & POLLOUT)) return;
    c->connecting = 0;
    conn_established(c);
    return;
  }
  if (revents & POLLOUT) flush_conn(c);
  if (!(revents & (POLLIN | POLLHUP | POLLERR))) return;
  if (c->rcap - c->rlen < 65536) { c->rcap = c->rlen + 65536; c->rbuf = realloc(c->rbuf, c->rcap); }
  ssize_t n = recv(c->fd, c->rbuf + c->rlen, c->rcap - c->rlen, MSG_DONTWAIT);
  if (n < 0 && (errno == EAGAIN || errno == EWOULDBLOCK)) return;
  if (n <= 0) { close_conn(c, "ConnectionLost"); return; }
  c->rlen += n;
  size_t off = 0;
  while (!c->dead && !c->closing && c->rlen - off >= 5) {
    const unsigned char *f = c->rbuf + off;
    size_t flen = (size_t)(uint32_t)get_int(f + 1);
    if (c->rlen - off < 5 + flen) break;
    if (c->kind == KIND_SERVER) server_on_frame(c, (char)f[0], f + 5, flen);
    else viewer_on_frame(c, (char)f[0], f + 5, flen);
    off += 5 + flen;
  }
  if (!c->dead) { memmove(c->rbuf, c->rbuf + off, c->rlen - off); c->rlen -= off; }
}

static void handle_listener(Listener *l, int fd)
{
  struct sockaddr_storage sa;
  socklen_t salen = sizeof sa;
  int s = accept4(fd, (struct sockaddr *)&sa, &salen, SOCK_NONBLOCK | SOCK_CLOEXEC);
  if (s < 0) return;
  char ip[64], peer[72];
  int port;
  format_peer((struct sockaddr *)&sa, ip, sizeof ip, &port, peer, sizeof peer);
  if (l->cb.vt && l->cb.vt->filter && !l->cb.vt->filter(l->cb.ud, l, ip, port)) {
    log_msg(LEVEL_BASIC, "Direct TCP listener: connection from %s filtered out", peer);
    close(s);
    return;
  }
  if (l->dead) { close(s); return; }
  Conn *c = attach(l->handler, s, peer, 0);
  if (c && c->kind == KIND_VIEWER) {
    Viewer *v = c->viewer;
    v->notify_connecting = 0;
    if (v->connection_cb.vt && v->connection_cb.vt->connecting) v->connection_cb.vt->connecting(v->connection_cb.ud, v);
  }
  if (c && !c->dead) conn_established(c);
}

static void release_plain(void *p) { free(p); }

static void collect_garbage(void)
{
  while (garbage) {
    Garbage *g = garbage;
    garbage = g->next;
    g->release(g->ptr);
    free(g);
  }
}

static double now_seconds(void)
{
  struct timespec t;
  clock_gettime(CLOCK_MONOTONIC, &t);
  return t.tv_sec + t.tv_nsec / 1e9;
}

static void fire_pending(void)
{
  for (Viewer *v = viewers; v; v = v->next)
    if (v->notify_connecting) {
      v->notify_connecting = 0;
      if (v->connection_cb.vt && v->connection_cb.vt->connecting) v->connection_cb.vt->connecting(v->connection_cb.ud, v);
    }
  for (CloudListener *l = cloud_listeners; l; l = l->next)
    if (!l->reported && !l->dead && now_seconds() - l->created >= 0.1) {
      l->reported = 1;
      log_msg(LEVEL_BASIC, "Cloud listener: the cloud service can't be reached");
      if (l->cb.vt->statusChanged) l->cb.vt->statusChanged(l->cb.ud, l, 0);
      if (!l->dead) l->cb.vt->failed(l->cb.ud, l, "CloudUnavailable", 0);
    }
  /* A connection that failed at once, or that its viewer gave up while it was being made. */
  for (Conn *c = conns; c; c = c->next)
    if (c->connecting && (c->connect_error || c->closing)) {
      if (c->connect_error) log_msg(LEVEL_BASIC, "Connection to %s failed: %s", c->peer, strerror(c->connect_error));
      close_conn(c, c->connect_error ? "ConnectionFailed" : "ViewerDisconnected");
    }
}

enum { REF_LISTENER = 1, REF_CONN = 2 };

static void *event_loop(void *arg)
{
  (void)arg;
  struct pollfd *fds = NULL;
  void **refs = NULL;
  int *ref_kinds = NULL;
  size_t cap = 0;
  for (;;) {
    LOCK();
    collect_garbage();
    fire_pending();
    size_t n = 1;
    for (Listener *l = listeners; l; l = l->next) n += l->nfds;
    for (Conn *c = conns; c; c = c->next) n++;
    if (n > cap) {
      cap = n * 2;
      fds = realloc(fds, cap * sizeof *fds);
      refs = realloc(refs, cap * sizeof *refs);
      ref_kinds = realloc(ref_kinds, cap * sizeof *ref_kinds);
    }
    fds[0] = (struct pollfd){ wake_pipe[0], POLLIN, 0 };
    n = 1;
    for (Listener *l = listeners; l; l = l->next)
      for (int i = 0; i < l->nfds; i++) { fds[n] = (struct pollfd){ l->fds[i], POLLIN, 0 }; refs[n] = l; ref_kinds[n++] = REF_LISTENER; }
    for (Conn *c = conns; c; c = c->next) {
      if (c->connecting && (c->connect_error || c->closing)) continue;
      short events = c->connecting ? POLLOUT : (short)(POLLIN | (c->wlen ? POLLOUT : 0));
      fds[n] = (struct pollfd){ c->fd, events, 0 };
      refs[n] = c;
      ref_kinds[n++] = REF_CONN;
    }
    UNLOCK();
    poll(fds, n, 1000);
    LOCK();
    if (fds[0].revents) { char drain[64]; while (read(wake_pipe[0], drain, sizeof drain) > 0) {} }
    for (size_t i = 1; i < n; i++) {
      if (!fds[i].revents) continue;
      if (ref_kinds[i] == REF_LISTENER) { Listener *l = refs[i]; if (!l->dead) handle_listener(l, fds[i].fd); }
      else { Conn *c = refs[i]; if (!c->dead) handle_conn(c, fds[i].revents); }
    }
    UNLOCK();
  }
  return NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* Library                                                                                     */

API int vnc_getMajorVersion(void) { return MAJOR; }
API int vnc_getMinorVersion(void) { return MINOR; }
API int vnc_getPatchVersion(void) { return PATCH; }
API int vnc_getBuildNumber(void) { return BUILD; }
API const char *vnc_getLastError(void) { return last_error; }

API int vnc_initInternal(int major, int minor, int patch, int build, int eventLoopType, vbool assertions)
{
  (void)assertions;
  if (major != MAJOR || minor != MINOR || patch != PATCH || build != BUILD) return fail("VersionError");
  if (eventLoopType != 0 && eventLoopType != 2) return fail("UnsupportedPlatform"); /* Default or Fd here */
  LOCK();
  initialized = 1;
  start_event_thread();
  UNLOCK();
  return 1;
}

API int vnc_shutdown(void)
{
  LOCK();
  int was = initialized;
  initialized = 0;
  UNLOCK();
  return was ? 1 : fail("NotInitialized");
}

API assertion_handler vnc_setAssertionHandlerInternal(assertion_handler handler)
{
  assertion_handler previous = assertion;
  assertion = handler;
  return previous;
}

/* Add-on codes unlock licensed features; the stand-in accepts none. */
API int vnc_enableAddOn(const char *addOnCode) { (void)addOnCode; return fail("AddOnNotAvailable"); }

API int vnc_setCloudProxySettings(vbool systemProxy, const char *proxyUrl)
{
  LOCK();
  cloud_system_proxy = systemProxy;
  set_str(&cloud_proxy_url, proxyUrl);
  UNLOCK();
  return 1;
}

API int vnc_unicodeToKeysym(int u)
{
  switch (u) {
    case 0x08: return 0xff08;
    case 0x09: return 0xff09;
    case 0x0a: case 0x0d: return 0xff0d;
    case 0x1b: return 0xff1b;
    case 0x7f: return 0xffff;
  }
  if ((u >= 0x20 && u <= 0x7e) || (u >= 0xa0 && u <= 0xff)) return u;
  if (u < 0x100 || u > 0x10ffff) return 0;
  return 0x01000000 | u;
}

/* -1 stands for "no value": the key symbol has no character. */
API int vnc_keysymToUnicode(int k)
{
  if ((k >= 0x20 && k <= 0x7e) || (k >= 0xa0 && k <= 0xff)) return k;
  if (k >= 0x01000100 && k <= 0x0110ffff) return k - 0x01000000;
  if (k >= 0xffb0 && k <= 0xffb9) return '0' + (k - 0xffb0);
  switch (k) {
    case 0xff08: return 0x08;
    case 0xff09: return 0x09;
    case 0xff0d: case 0xff8d: return 0x0d;
    case 0xff1b: return 0x1b;
    case 0xffff: return 0x7f;
    case 0xffaa: return '*';
    case 0xffab: return '+';
    case 0xffac: return ',';
    case 0xffad: return '-';
    case 0xffae: return '.';
    case 0xffaf: return '/';
  }
  return -1;
}

/* ------------------------------------------------------------------------------------------ */
/* Server                                                                                      */

static Conn *server_conn(Server *s, Conn *c)
{
  for (Conn *x = conns; x; x = x->next) if (x == c && x->kind == KIND_SERVER && x->server == s) return x;
  return NULL;
}

static Server *server_new(const char *agentPath)
{
  if (!initialized) return fail_null("NotInitialized");
  char *agent = dup_str(agentPath); /* the binding frees its copy if a store callback makes a buffer */
  LOCK();
  start_event_thread();
  Server *s = calloc(1, sizeof *s);
  s->handler = s->messaging = s->annotation = s->display = (Part){ KIND_SERVER, s };
  s->agent_path = agent;
  char host[256] = "localhost";
  gethostname(host, sizeof host - 1);
  s->friendly_name = strdup(host);
  s->key = identity_key("Server.Key");
  s->next = servers;
  servers = s;
  log_msg(LEVEL_BASIC, "Server created");
  UNLOCK();
  return s;
}

API Server *vnc_Server_create(const char *agentPath) { return server_new(agentPath); }
API Server *vnc_Server_createService(const char *agentPath) { return server_new(agentPath); }

static void release_server(void *p)
{
  Server *s = p;
  free(s->agent_path);
  free(s->friendly_name);
  free(s->vnc_password);
  free(s->key);
  /* The struct itself is never freed, so its address is never handed out again: a callback in
     flight while the binding disposes its owner can make the binding wrap the pointer anew, and
     that wrapper's mapping would collide with a later object at the same address. */
}

static void drop_handler(Part *handler)
{
  for (Listener *l = listeners; l; l = l->next) if (l->handler == handler) l->handler = NULL;
  for (CloudListener *l = cloud_listeners; l; l = l->next) if (l->handler == handler) l->handler = NULL;
}

API void vnc_Server_destroy(Server *s)
{
  LOCK();
  s->dead = 1;
  for (Conn *c = conns; c; c = c->next)
    if (c->kind == KIND_SERVER && c->server == s) { send_disconnect(c, "ServerDisconnected", "", 0); flush_conn(c); close_conn(c, NULL); }
  drop_handler(&s->handler);
  UNLINK(servers, Server, s);
  defer_free(s, release_server);
  UNLOCK();
}

#define SET_CALLBACK(obj, field, T)                                          \
  LOCK();                                                                   \
  (obj)->field.vt = (const T *)vtable;                                      \
  (obj)->field.ud = userData;                                               \
  UNLOCK();                                                                 \
  return 1;

API int vnc_Server_setConnectionCallback(Server *s, const void *vtable, void *userData) { SET_CALLBACK(s, connection_cb, ServerConnectionVtable) }
API int vnc_Server_setInputEventsCallback(Server *s, const void *vtable, void *userData) { SET_CALLBACK(s, input_cb, InputEventsVtable) }
API int vnc_Server_setAgentCallback(Server *s, const void *vtable, void *userData) { SET_CALLBACK(s, agent_cb, AgentVtable) }

API int vnc_Server_setSecurityCallback(Server *s, const void *vtable, void *userData)
{
  if (vtable && !((const SecurityVtable *)vtable)->authenticateUser) return fail("InvalidArgument");
  SET_CALLBACK(s, security_cb, SecurityVtable)
}

API int vnc_Server_getConnectionCount(Server *s)
{
  LOCK();
  int n = 0;
  for (Conn *c = conns; c; c = c->next) if (c->kind == KIND_SERVER && c->server == s && c->started) n++;
  UNLOCK();
  return n;
}

API int vnc_Server_setPermissions(Server *s, Conn *conn, int perms)
{
  LOCK();
  Conn *c = server_conn(s, conn);
  if (c) c->perms = perms;
  UNLOCK();
  return c ? 1 : fail("InvalidArgument");
}

API int vnc_Server_getPermissions(Server *s, Conn *conn)
{
  LOCK();
  Conn *c = server_conn(s, conn);
  int perms = c ? c->perms : 0;
  UNLOCK();
  return perms;
}

/* No capture agent is started here, so the agent never becomes ready. */
API vbool vnc_Server_isAgentReady(Server *s) { (void)s; return 0; }

API void vnc_Server_setFriendlyName(Server *s, const char *name)
{
  LOCK();
  set_str(&s->friendly_name, name);
  for (Conn *c = conns; c; c = c->next)
    if (c->kind == KIND_SERVER && c->server == s && c->started) send_frame(c, 'N', name, strlen(name) + 1);
  UNLOCK();
}

API Part *vnc_Server_getConnectionHandler(Server *s) { return &s->handler; }
API Part *vnc_Server_getAnnotationManager(Server *s) { return &s->annotation; }
API Part *vnc_Server_getMessagingManager(Server *s) { return &s->messaging; }
API Part *vnc_Server_getDisplayManager(Server *s) { return &s->display; }

/* The returned text stays valid while the connection lasts. */
API const char *vnc_Server_getPeerAddress(Server *s, Conn *conn)
{
  LOCK();
  Conn *c = server_conn(s, conn);
  UNLOCK();
  return c ? c->peer : fail_null("InvalidArgument");
}

API void vnc_Server_disconnect(Server *s, Conn *conn, const char *message, int flags)
{
  LOCK();
  Conn *c = server_conn(s, conn);
  if (c) { send_disconnect(c, "ServerDisconnected", message, flags); end_conn(c); }
  UNLOCK();
}

API void vnc_Server_disconnectAll(Server *s, const char *message, int flags)
{
  LOCK();
  for (Conn *c = conns; c; c = c->next)
    if (c->kind == KIND_SERVER && c->server == s) { send_disconnect(c, "ServerDisconnected", message, flags); end_conn(c); }
  UNLOCK();
}

API int vnc_Server_setBlacklist(Server *s, int threshold, int timeout)
{
  if (threshold < 0 || timeout < 0) return fail("InvalidArgument");
  LOCK();
  s->blacklist_threshold = threshold;
  s->blacklist_timeout = timeout;
  UNLOCK();
  return 1;
}

API int vnc_Server_enableAudio(Server *s, vbool enable) { s->audio = enable; return 1; }

API int vnc_Server_setEncryptionLevel(Server *s, int level)
{
  if (level < 0 || level > 2) return fail("InvalidArgument");
  s->encryption = level;
  return 1;
}

API int vnc_Server_getEncryptionLevel(Server *s, Conn *conn) { (void)conn; return s->encryption; }

API int vnc_Server_setVncAuthPassword(Server *s, const char *password)
{
  LOCK();
  set_str(&s->vnc_password, password);
  UNLOCK();
  return 1;
}

API int vnc_Server_setIdleTimeout(Server *s, int idleTimeout)
{
  if (idleTimeout < 0) return fail("InvalidArgument");
  s->idle_timeout = idleTimeout;
  return 1;
}

API int vnc_Server_getIdleTimeout(Server *s) { return s->idle_timeout; }

API int vnc_Server_setCaptureMethod(Server *s, int captureMethod)
{
  if (captureMethod < 0 || captureMethod > 1) return fail("InvalidArgument");
  s->capture_method = captureMethod;
  return 1;
}

/* ------------------------------------------------------------------------------------------ */
/* Viewer                                                                                      */

API Viewer *vnc_Viewer_create(void)
{
  if (!initialized) return fail_null("NotInitialized");
  LOCK();
  start_event_thread();
  Viewer *v = calloc(1, sizeof *v);
  v->handler = v->messaging = v->annotation = v->display = (Part){ KIND_VIEWER, v };
  v->fb_pf = v->pointer_pf = rgb888;
  v->pointer_image = buffer_new(NULL, 0);
  v->key = identity_key("Viewer.Key");
  v->next = viewers;
  viewers = v;
  UNLOCK();
  return v;
}

static void release_viewer(void *p)
{
  Viewer *v = p;
  free(v->close_message);
  free(v->disconnect_reason);
  free(v->disconnect_message);
  free(v->fb);
  free(v->fb_rect);
  free(v->pointer_image);
  free(v->key);
  /* As for a server: the struct itself is never freed, so its address is never handed out again: a callback in
     flight while the binding disposes its owner can make the binding wrap the pointer anew, and
     that wrapper's mapping would collide with a later object at the same address. */
}

API void vnc_Viewer_destroy(Viewer *v)
{
  LOCK();
  v->dead = 1;
  if (v->conn) {
    Conn *c = v->conn;
    if (!c->connecting) { send_disconnect(c, "ViewerDisconnected", "", 0); flush_conn(c); }
    close_conn(c, NULL);
  }
  drop_handler(&v->handler);
  UNLINK(viewers, Viewer, v);
  defer_free(v, release_viewer);
  UNLOCK();
}

API int vnc_Viewer_setConnectionCallback(Viewer *v, const void *vtable, void *userData) { SET_CALLBACK(v, connection_cb, ViewerConnectionVtable) }
API int vnc_Viewer_setFramebufferCallback(Viewer *v, const void *vtable, void *userData) { SET_CALLBACK(v, framebuffer_cb, FramebufferVtable) }
API int vnc_Viewer_setServerEventCallback(Viewer *v, const void *vtable, void *userData) { SET_CALLBACK(v, server_event_cb, ServerEventVtable) }
API int vnc_Viewer_setServerPointerCallback(Viewer *v, const void *vtable, void *userData) { SET_CALLBACK(v, server_pointer_cb, ServerPointerVtable) }

API int vnc_Viewer_setAuthenticationCallback(Viewer *v, const void *vtable, void *userData)
{
  if (vtable && !((const AuthenticationVtable *)vtable)->request) return fail("InvalidArgument");
  SET_CALLBACK(v, authentication_cb, AuthenticationVtable)
}

API int vnc_Viewer_setPeerVerificationCallback(Viewer *v, const void *vtable, void *userData)
{
  if (vtable && !((const PeerVerificationVtable *)vtable)->verify) return fail("InvalidArgument");
  SET_CALLBACK(v, peer_verification_cb, PeerVerificationVtable)
}

API Part *vnc_Viewer_getConnectionHandler(Viewer *v) { return &v->handler; }
API Part *vnc_Viewer_getAnnotationManager(Viewer *v) { return &v->annotation; }
API Part *vnc_Viewer_getMessagingManager(Viewer *v) { return &v->messaging; }
API Part *vnc_Viewer_getDisplayManager(Viewer *v) { return &v->display; }

API int vnc_Viewer_getConnectionStatus(Viewer *v) { LOCK(); int s = v->status; UNLOCK(); return s; }

API const char *vnc_Viewer_getPeerAddress(Viewer *v)
{
  LOCK();
  const char *peer = v->conn ? v->conn->peer : NULL;
  UNLOCK();
  return peer ? peer : fail_null("NotConnected");
}

API int vnc_Viewer_disconnect(Viewer *v) { LOCK(); viewer_end(v, "ViewerDisconnected"); UNLOCK(); return 1; }
API const char *vnc_Viewer_getDisconnectReason(Viewer *v) { return v->disconnect_reason; }
API const char *vnc_Viewer_getDisconnectMessage(Viewer *v) { return v->disconnect_message; }

/* Calls that need a session: the connection, when the viewer is connected. */
static Conn *viewer_session(Viewer *v) { return v->status == STATUS_CONNECTED && v->conn && !v->conn->closing ? v->conn : NULL; }

/* The stride is in pixels; 0 means the width. */
API int vnc_Viewer_setViewerFb(Viewer *v, const unsigned char *pixels, int pixelsBytes, const PixelFormat *pf, int width, int height, int stride)
{
  if (!pf || pf->bpp % 8 || pf->bpp <= 0 || width < 0 || height < 0 || stride < 0) return fail("InvalidArgument");
  if (stride == 0) stride = width;
  if (stride < width) return fail("InvalidArgument");
  int bytes_pp = pf->bpp / 8;
  long need = height > 0 ? ((long)(height - 1) * stride + width) * bytes_pp : 0;
  if (!pixels && need > 0) return fail("InvalidArgument");
  if (need > pixelsBytes) return fail("BufferTooSmall");
  LOCK();
  free(v->fb);
  v->fb = malloc((size_t)need + 1);
  if (need > 0) memcpy(v->fb, pixels, (size_t)need);
  v->fb_pf = *pf;
  v->fb_width = width;
  v->fb_height = height;
  v->fb_stride = stride;
  UNLOCK();
  return 1;
}

API int vnc_Viewer_getViewerFbWidth(Viewer *v) { return v->fb_width; }
API int vnc_Viewer_getViewerFbHeight(Viewer *v) { return v->fb_height; }
API int vnc_Viewer_getViewerFbStride(Viewer *v) { return v->fb_stride; }
API const PixelFormat *vnc_Viewer_getViewerFbPixelFormat(Viewer *v) { return &v->fb_pf; }

/* The rectangle's rows, packed; the buffer stays valid until the next call. */
API DataBuffer *vnc_Viewer_getViewerFbData(Viewer *v, int x, int y, int w, int h)
{
  if (!v->fb || x < 0 || y < 0 || w < 0 || h < 0 || x + w > v->fb_width || y + h > v->fb_height) return fail_null("InvalidArgument");
  LOCK();
  int bytes_pp = v->fb_pf.bpp / 8;
  free(v->fb_rect);
  v->fb_rect = buffer_new(NULL, w * h * bytes_pp);
  for (int row = 0; row < h; row++)
    memcpy(v->fb_rect->data + (size_t)row * w * bytes_pp, v->fb + ((size_t)(y + row) * v->fb_stride + x) * bytes_pp, (size_t)w * bytes_pp);
  DataBuffer *rect = v->fb_rect;
  UNLOCK();
  return rect;
}

API int vnc_Viewer_sendClipboardText(Viewer *v, const char *text)
{
  LOCK();
  Conn *c = viewer_session(v);
  if (c) send_frame(c, 'C', text, strlen(text) + 1);
  UNLOCK();
  return c ? 1 : fail("NotConnected");
}

/* The server has no screen here, so there is no pointer image: it is empty. */
API void vnc_Viewer_setServerPointerFbPixelFormat(Viewer *v, const PixelFormat *pf) { v->pointer_pf = *pf; }
API void vnc_Viewer_setServerPointerPosPeriod(Viewer *v, int periodMs) { v->pointer_period = periodMs; }
API int vnc_Viewer_getServerPointerFbWidth(Viewer *v) { (void)v; return 0; }
API int vnc_Viewer_getServerPointerFbHeight(Viewer *v) { (void)v; return 0; }
API int vnc_Viewer_getServerPointerXOffset(Viewer *v) { (void)v; return 0; }
API int vnc_Viewer_getServerPointerYOffset(Viewer *v) { (void)v; return 0; }
API const PixelFormat *vnc_Viewer_getServerPointerFbPixelFormat(Viewer *v) { return &v->pointer_pf; }
API DataBuffer *vnc_Viewer_getServerPointerFbData(Viewer *v) { return v->pointer_image; }

static void send_pointer(Conn *c, int x, int y, int buttons, vbool rel)
{
  unsigned char p[13];
  put_int(p, x); put_int(p + 4, y); put_int(p + 8, buttons);
  p[12] = rel != 0;
  send_frame(c, 'P', p, sizeof p);
}

static void send_key(Conn *c, int keysym, int down)
{
  unsigned char p[5];
  put_int(p, keysym);
  p[4] = (unsigned char)down;
  send_frame(c, 'K', p, sizeof p);
}

API int vnc_Viewer_sendPointerEvent(Viewer *v, int x, int y, int buttonState, vbool rel)
{
  LOCK();
  Conn *c = viewer_session(v);
  if (c) {
    send_pointer(c, x, y, buttonState, rel);
    if (!rel) { v->pointer_x = x; v->pointer_y = y; }
  }
  UNLOCK();
  return c ? 1 : fail("NotConnected");
}

/* A scroll is sent as presses of the wheel buttons: 8 up, 16 down, 32 left, 64 right. */
API int vnc_Viewer_sendScrollEvent(Viewer *v, int delta, int axis)
{
  if (axis != 1 && axis != 2) return fail("InvalidArgument");
  LOCK();
  Conn *c = viewer_session(v);
  int button = axis == 2 ? (delta < 0 ? 8 : 16) : (delta < 0 ? 32 : 64);
  for (int i = 0; c && i < abs(delta); i++) {
    send_pointer(c, v->pointer_x, v->pointer_y, button, 0);
    send_pointer(c, v->pointer_x, v->pointer_y, 0, 0);
  }
  UNLOCK();
  return c ? 1 : fail("NotConnected");
}

API int vnc_Viewer_sendKeyDown(Viewer *v, int keysym, int keyCode)
{
  LOCK();
  Conn *c = viewer_session(v);
  if (c) {
    int i = 0;
    while (i < v->nkeys && v->keys[i].code != keyCode) i++;
    if (i == v->nkeys && v->nkeys < 64) v->nkeys++;
    if (i < v->nkeys) v->keys[i] = (PressedKey){ keyCode, keysym };
    send_key(c, keysym, 1);
  }
  UNLOCK();
  return c ? 1 : fail("NotConnected");
}

/* Releases the key symbol that the key code pressed; a key code that is not down sends nothing. */
API int vnc_Viewer_sendKeyUp(Viewer *v, int keyCode)
{
  LOCK();
  Conn *c = viewer_session(v);
  for (int i = 0; c && i < v->nkeys; i++)
    if (v->keys[i].code == keyCode) {
      send_key(c, v->keys[i].keysym, 0);
      v->keys[i] = v->keys[--v->nkeys];
      break;
    }
  UNLOCK();
  return c ? 1 : fail("NotConnected");
}

API int vnc_Viewer_releaseAllKeys(Viewer *v)
{
  LOCK();
  Conn *c = viewer_session(v);
  for (int i = 0; c && i < v->nkeys; i++) send_key(c, v->keys[i].keysym, 0);
  if (c) v->nkeys = 0;
  UNLOCK();
  return c ? 1 : fail("NotConnected");
}

API int vnc_Viewer_enableSingleSignOn(Viewer *v, vbool enable) { v->single_sign_on = enable; return 1; }

API int vnc_Viewer_sendAuthenticationResponse(Viewer *v, vbool ok, const char *user, const char *passwd)
{
  LOCK();
  int pending = v->auth_pending && v->conn;
  if (pending) {
    v->auth_pending = 0;
    if (!ok) viewer_end(v, "AuthenticationCancelled");
    else {
      size_t ul = strlen(user ? user : ""), pl = strlen(passwd ? passwd : "");
      char *p = malloc(ul + pl + 2);
      memcpy(p, user ? user : "", ul + 1);
      memcpy(p + ul + 1, passwd ? passwd : "", pl + 1);
      send_frame(v->conn, 'R', p, ul + pl + 2);
      free(p);
    }
  }
  UNLOCK();
  return pending ? 1 : fail("InvalidState");
}

API int vnc_Viewer_sendPeerVerificationResponse(Viewer *v, vbool ok)
{
  LOCK();
  int pending = v->verify_pending && v->conn;
  if (pending) {
    v->verify_pending = 0;
    if (!ok) viewer_end(v, "PeerVerificationRejected");
    else {
      v->verified = 1;
      if (v->auth_queued) viewer_request_credentials(v);
    }
  }
  UNLOCK();
  return pending ? 1 : fail("InvalidState");
}

API int vnc_Viewer_enableAudio(Viewer *v, vbool enable) { v->audio = enable; return 1; }
API int vnc_Viewer_getPictureQuality(Viewer *v) { return v->picture_quality; }

API int vnc_Viewer_setPictureQuality(Viewer *v, int quality)
{
  if (quality < 0 || quality > 3) return fail("InvalidArgument");
  v->picture_quality = quality;
  return 1;
}

API int vnc_Viewer_setEncryptionLevel(Viewer *v, int level)
{
  if (level != 0 && level != 1 && level != 0xff) return fail("InvalidArgument");
  v->encryption = level;
  return 1;
}

API int vnc_Viewer_getEncryptionLevel(Viewer *v) { return v->encryption; }

/* ------------------------------------------------------------------------------------------ */
/* Messaging manager                                                                           */

API int vnc_MessagingManager_setCallback(Part *m, const void *vtable, void *userData)
{
  if (m->kind == KIND_SERVER) { SET_CALLBACK((Server *)m->owner, messaging_cb, MessagingVtable) }
  SET_CALLBACK((Viewer *)m->owner, messaging_cb, MessagingVtable)
}

/* A server sends to one of its connections; a viewer sends to its server (no connection given). */
API int vnc_MessagingManager_sendMessage(Part *m, const void *buffer, int bufferLength, Conn *connection)
{
  LOCK();
  Conn *c;
  if (m->kind == KIND_SERVER) {
    c = connection ? server_conn(m->owner, connection) : NULL;
    if (c && !c->started) c = NULL;
  } else {
    c = viewer_session(m->owner);
    if (connection && connection != c) c = NULL;
  }
  if (c) send_frame(c, 'M', buffer, (size_t)bufferLength);
  UNLOCK();
  return c ? 1 : fail(m->kind == KIND_SERVER ? "InvalidArgument" : "NotConnected");
}

/* ------------------------------------------------------------------------------------------ */
/* Direct TCP                                                                                  */

static void release_listener(void *p) { free(p); }

/* addressList: the local addresses to listen on, separated by commas; none means every address. */
API Listener *vnc_DirectTcpListener_create(int port, const char *addressList, Part *handler, const void *vtable, void *userData)
{
  if (!initialized) return fail_null("NotInitialized");
  if (!handler || port < 0 || port > 65535) return fail_null("InvalidArgument");
  Listener *l = calloc(1, sizeof *l);
  char *list = strdup(addressList && *addressList ? addressList : "0.0.0.0");
  const char *error = NULL;
  for (char *save = NULL, *a = strtok_r(list, ", ", &save); a && !error; a = strtok_r(NULL, ", ", &save)) {
    struct sockaddr_storage sa;
    memset(&sa, 0, sizeof sa);
    socklen_t salen;
    struct sockaddr_in *a4 = (void *)&sa;
    struct sockaddr_in6 *a6 = (void *)&sa;
    if (inet_pton(AF_INET, a, &a4->sin_addr) == 1) { a4->sin_family = AF_INET; a4->sin_port = htons(port); salen = sizeof *a4; }
    else if (inet_pton(AF_INET6, a, &a6->sin6_addr) == 1) { a6->sin6_family = AF_INET6; a6->sin6_port = htons(port); salen = sizeof *a6; }
    else { error = "InvalidArgument"; break; }
    if (l->nfds == 8) { error = "InvalidArgument"; break; }
    int fd = socket(sa.ss_family, SOCK_STREAM | SOCK_NONBLOCK | SOCK_CLOEXEC, 0);
    int one = 1;
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (fd < 0 || bind(fd, (struct sockaddr *)&sa, salen) != 0 || listen(fd, 16) != 0) {
      error = errno == EADDRINUSE ? "AddressInUse" : "NetworkError";
      if (fd >= 0) close(fd);
      break;
    }
    l->fds[l->nfds++] = fd;
    log_msg(LEVEL_BASIC, "Direct TCP listener: listening on %s port %d", a, port);
  }
  free(list);
  if (error) {
    for (int i = 0; i < l->nfds; i++) close(l->fds[i]);
    free(l);
    return fail_null(error);
  }
  LOCK();
  start_event_thread();
  l->handler = handler;
  l->cb.vt = vtable;
  l->cb.ud = userData;
  l->next = listeners;
  listeners = l;
  wake();
  UNLOCK();
  return l;
}

API void vnc_DirectTcpListener_destroy(Listener *l)
{
  LOCK();
  l->dead = 1;
  for (int i = 0; i < l->nfds; i++) close(l->fds[i]);
  UNLINK(listeners, Listener, l);
  defer_free(l, release_listener);
  wake();
  UNLOCK();
}

API Connector *vnc_DirectTcpConnector_create(void)
{
  if (!initialized) return fail_null("NotInitialized");
  return calloc(1, sizeof(Connector));
}

API int vnc_DirectTcpConnector_setProxySettings(Connector *self, vbool systemProxy, const char *proxyUrl)
{
  LOCK();
  self->system_proxy = systemProxy;
  set_str(&self->proxy_url, proxyUrl);
  UNLOCK();
  return 1;
}

API void vnc_DirectTcpConnector_destroy(Connector *self)
{
  free(self->proxy_url);
  free(self);
}

/* Starts the connection and returns; the handler's callbacks tell how it goes. */
API int vnc_DirectTcpConnector_connect(Connector *self, const char *host, int port, Part *handler)
{
  if (self->proxy_url) return fail("ProxyNotSupported");
  if (!handler || port <= 0 || port > 65535) return fail("InvalidArgument");
  char service[16];
  snprintf(service, sizeof service, "%d", port);
  struct addrinfo hints = { 0 }, *res;
  hints.ai_socktype = SOCK_STREAM;
  if (getaddrinfo(host, service, &hints, &res) != 0) return fail("HostNotFound");
  int fd = socket(res->ai_family, SOCK_STREAM | SOCK_NONBLOCK | SOCK_CLOEXEC, 0);
  if (fd < 0) { freeaddrinfo(res); return fail("NetworkError"); }
  char ip[64], peer[72];
  int p;
  format_peer(res->ai_addr, ip, sizeof ip, &p, peer, sizeof peer);
  LOCK();
  if (handler->kind == KIND_VIEWER && ((Viewer *)handler->owner)->conn) {
    UNLOCK();
    close(fd);
    freeaddrinfo(res);
    return fail("AlreadyConnected");
  }
  int rc = connect(fd, res->ai_addr, res->ai_addrlen);
  freeaddrinfo(res);
  int err = rc == 0 || errno == EINPROGRESS ? 0 : errno;
  Conn *c = attach(handler, fd, peer, 1);
  if (c) c->connect_error = err;
  wake();
  UNLOCK();
  return 1;
}

/* ------------------------------------------------------------------------------------------ */
/* Cloud listener: no cloud service can be reached from here.                                 */

API CloudListener *vnc_CloudListener_create(const char *localCloudAddress, const char *localCloudPassword, Part *handler, const CloudListenerVtable *vtable, void *userData)
{
  if (!initialized) return fail_null("NotInitialized");
  if (!*localCloudAddress || !*localCloudPassword || !handler || !vtable || !vtable->failed) return fail_null("InvalidArgument");
  LOCK();
  start_event_thread();
  CloudListener *l = calloc(1, sizeof *l);
  l->handler = handler;
  l->cb.vt = vtable;
  l->cb.ud = userData;
  l->created = now_seconds();
  l->next = cloud_listeners;
  cloud_listeners = l;
  wake();
  UNLOCK();
  return l;
}

API void vnc_CloudListener_destroy(CloudListener *l)
{
  LOCK();
  l->dead = 1;
  UNLINK(cloud_listeners, CloudListener, l);
  defer_free(l, release_plain);
  UNLOCK();
}
