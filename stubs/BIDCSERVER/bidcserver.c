/*
 * Stand-in for BankID's native server library BIDCSERVER.dll (the merchant side of BankID's
 * COI server), built as libBIDCSERVER.so. It exports only the functions
 * galneLin.SecurityServer's Facade calls, with the signatures of BankIDCServerNativeMethods.cs.
 * No cryptography: the key store, the client's messages, the pkcs7 and OCSP values and the SDO
 * are plain text in the stand-in formats the README describes. Strings handed out are malloc'd;
 * BID_Free and BID_SDOFree free them (an SDO handle is one malloc'd block too).
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define E_ARGUMENT 2001
#define E_KEYSTORE 2007
#define E_NOTFOUND 2022
#define E_PASSWORD 2046
#define E_LOCALHOST 28003
#define E_MESSAGE 3001
#define E_PKCS7 3002
#define E_SDO 3003
#define MAX_SESSIONS 32
#define MAX_ITEMS 64

typedef struct { char *key, *value; int fromClient; } item_t;
typedef struct {
	int open;
	char *serverPkcs7;
	item_t items[MAX_ITEMS];
	int count;
	char error[512];
} session_t;
typedef struct { size_t cap; char xml[]; } sdo_t;

/* Slot 0 holds the errors of calls made without an open session. */
static session_t sessions[MAX_SESSIONS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static const char *certFields[] = {
	"issuername", "subjectname", "validfromdate", "validtodate", "versionnumber", "serialnumber",
	"keyalgorithm", "keysize", "uniqueid", "originator", "bankname", "dateofbirth", "policyoid",
	"commonname", "signingcertificate", "keyusage", "emailaddress", "signingtime",
	"signingtimelongstring"
};
#define CERT_FIELDS (int)(sizeof(certFields) / sizeof(certFields[0]))

static session_t *get(int s) { return s > 0 && s < MAX_SESSIONS && sessions[s].open ? &sessions[s] : &sessions[0]; }

static int fail(int s, int rc, const char *fmt, const char *arg)
{
	snprintf(get(s)->error, sizeof(get(s)->error), fmt, arg ? arg : "");
	return rc;
}

static int empty(const char *p) { return p == NULL || *p == 0; }

/* A growing malloc'd string. */
typedef struct { char *p; size_t len, cap; } buf_t;
static void put(buf_t *b, const char *s, size_t n)
{
	if (b->len + n + 1 > b->cap) { b->cap = (b->len + n + 1) * 2; b->p = realloc(b->p, b->cap); }
	memcpy(b->p + b->len, s, n);
	b->len += n;
	b->p[b->len] = 0;
}
static void puts_(buf_t *b, const char *s) { put(b, s, strlen(s)); }
static void putEsc(buf_t *b, const char *s, int xml)
{
	for (; s && *s; s++) {
		if (*s == '&' && xml) puts_(b, "&amp;");
		else if (*s == '<' && xml) puts_(b, "&lt;");
		else if (*s == '>' && xml) puts_(b, "&gt;");
		else if (*s == '"' && xml) puts_(b, "&quot;");
		else if (*s == '\n' && !xml) puts_(b, "\\n");
		else if (*s == '\r' && !xml) puts_(b, "\\r");
		else if (*s == '\\' && !xml) puts_(b, "\\\\");
		else put(b, s, 1);
	}
}

static item_t *find(session_t *se, const char *key)
{
	for (int i = 0; i < se->count; i++) if (strcmp(se->items[i].key, key) == 0) return &se->items[i];
	return NULL;
}
static const char *value(session_t *se, const char *key) { item_t *it = find(se, key); return it ? it->value : NULL; }

static int setItem(int s, const char *key, const char *val, int fromClient)
{
	session_t *se = get(s);
	if (se == &sessions[0]) return fail(s, E_ARGUMENT, "No open session.%s", NULL);
	if (empty(key) || val == NULL) return fail(s, E_ARGUMENT, "Info item key or value missing (%s).", key);
	item_t *it = find(se, key);
	if (it == NULL) {
		if (se->count == MAX_ITEMS) return fail(s, E_ARGUMENT, "Too many info items (%s).", key);
		it = &se->items[se->count++];
		it->key = strdup(key);
	} else free(it->value);
	it->value = strdup(val);
	it->fromClient = fromClient;
	return 0;
}

static void clearItems(session_t *se)
{
	for (int i = 0; i < se->count; i++) { free(se->items[i].key); free(se->items[i].value); }
	se->count = 0;
}

static char *now(char *out, size_t n)
{
	time_t t = time(NULL);
	strftime(out, n, "%Y-%m-%dT%H:%M:%SZ", gmtime(&t));
	return out;
}

/* The value of "name" in a "BIDPKCS7;name=value;..." or "BIDOCSP;..." string, malloc'd, or NULL. */
static char *field(const char *text, const char *name)
{
	size_t n = strlen(name);
	for (const char *p = strchr(text, ';'); p; p = strchr(p + 1, ';'))
		if (strncmp(p + 1, name, n) == 0 && p[1 + n] == '=') {
			const char *v = p + 2 + n, *e = strchr(v, ';');
			return strndup(v, e ? (size_t)(e - v) : strlen(v));
		}
	return NULL;
}

int BID_Initialize(void) { return 0; }

int BID_OpenSession(int *session, const char *keyspecifier, const char *passwordstring, const char *configspecifier,
	const char *webaddress, const char *tagcache, const char *trustedstore, const char *grantedpolicies,
	const char *proxyserver, const char *proxyport)
{
	pthread_mutex_lock(&lock);
	int rc = 0, s = 1;
	char line[1024];
	buf_t pkcs7 = { 0 };
	FILE *f = NULL;
	if (empty(webaddress) || strstr(webaddress, "localhost") || strncmp(webaddress, "127.", 4) == 0) {
		rc = fail(0, E_LOCALHOST, "Web address '%s' is localhost, which is not supported.", webaddress);
		goto done;
	}
	if (empty(keyspecifier) || (f = fopen(keyspecifier, "r")) == NULL) {
		rc = fail(0, E_KEYSTORE, "Unable to open key store file '%s'.", keyspecifier);
		goto done;
	}
	int passwordOk = 0;
	puts_(&pkcs7, "BIDPKCS7");
	while (fgets(line, sizeof(line), f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (strncmp(line, "password=", 9) == 0) passwordOk = passwordstring && strcmp(line + 9, passwordstring) == 0;
		else if (strchr(line, '=')) { puts_(&pkcs7, ";"); puts_(&pkcs7, line); }
	}
	fclose(f);
	if (!passwordOk) { rc = fail(0, E_PASSWORD, "The password does not open key store '%s'.", keyspecifier); goto done; }
	while (s < MAX_SESSIONS && sessions[s].open) s++;
	if (s == MAX_SESSIONS) { rc = fail(0, E_ARGUMENT, "Too many sessions.%s", NULL); goto done; }
	sessions[s].open = 1;
	sessions[s].serverPkcs7 = pkcs7.p;
	pkcs7.p = NULL;
	*session = s;
done:
	free(pkcs7.p);
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_SetInfoItem(int session, const char *key, const char *val)
{
	pthread_mutex_lock(&lock);
	int rc = setItem(session, key, val, 0);
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_GetInfoItem(int session, const char *key, char **val)
{
	pthread_mutex_lock(&lock);
	int rc = 0;
	const char *v = empty(key) ? NULL : value(get(session), key);
	if (v == NULL) rc = fail(session, E_NOTFOUND, "Info item '%s' is not set.", key);
	else *val = strdup(v);
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_RemoveInfoItems(int session)
{
	pthread_mutex_lock(&lock);
	clearItems(get(session));
	pthread_mutex_unlock(&lock);
	return 0;
}

/* The html standing in for the client applet: a div carrying every info item as a data- attribute. */
int BID_GetTag(int session, char **applettag)
{
	pthread_mutex_lock(&lock);
	session_t *se = get(session);
	static const char *required[] = { "action", "url", "sid", "nexturl" };
	int rc = 0;
	for (int i = 0; i < 4 && rc == 0; i++)
		if (value(se, required[i]) == NULL) rc = fail(session, E_NOTFOUND, "Info item '%s' is required by BID_GetTag.", required[i]);
	if (rc == 0) {
		buf_t b = { 0 };
		puts_(&b, "<div class=\"BankIDClient\"");
		if (value(se, "width") && value(se, "height")) {
			puts_(&b, " style=\"width:"); putEsc(&b, value(se, "width"), 1);
			puts_(&b, "px;height:"); putEsc(&b, value(se, "height"), 1); puts_(&b, "px\"");
		}
		for (int i = 0; i < se->count; i++) {
			puts_(&b, " data-"); putEsc(&b, se->items[i].key, 1);
			puts_(&b, "=\""); putEsc(&b, se->items[i].value, 1); puts_(&b, "\"");
		}
		puts_(&b, ">BankID (");
		putEsc(&b, value(se, "action"), 1);
		puts_(&b, "): the client posts to ");
		putEsc(&b, value(se, "url"), 1);
		puts_(&b, "</div>");
		*applettag = b.p;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

/*
 * Checks a client message and reads encData's "name=value" lines into info items: clientIp,
 * the certificate fields as the pkcs7 item, and socialno/accountno/organisationno when the
 * merchant asked for them (addsocialno ...). Verify messages also get the OCSP items and the
 * merchant's own pkcs7.
 */
static int readMessage(int s, const char *key, const char *data, const char *auth, const char *op, const char *sid, int verify)
{
	session_t *se = get(s);
	char len[32], t[32];
	static const char *numbers[] = { "socialno", "accountno", "organisationno" };
	if (se == &sessions[0]) return fail(s, E_ARGUMENT, "No open session.%s", NULL);
	if (empty(key) || empty(sid) || empty(op) || data == NULL) return fail(s, E_MESSAGE, "Client message incomplete (operation '%s').", op);
	if (strcmp(op, verify ? "verifyAuth" : "initAuth") != 0 && strcmp(op, verify ? "verifySign" : "initSign") != 0)
		return fail(s, E_MESSAGE, "Operation '%s' does not fit this call.", op);
	snprintf(len, sizeof(len), "%zu", strlen(data));
	if (auth == NULL || strcmp(auth, len) != 0) return fail(s, E_MESSAGE, "encAuth does not match encData (expected its length, %s).", len);

	buf_t pkcs7 = { 0 };
	int rc = 0, certs = 0;
	char *copy = strdup(data), *save = NULL;
	puts_(&pkcs7, "BIDPKCS7");
	for (char *line = strtok_r(copy, "\r\n", &save); line && rc == 0; line = strtok_r(NULL, "\r\n", &save)) {
		char *eq = strchr(line, '=');
		if (eq == NULL) { rc = fail(s, E_MESSAGE, "Line '%s' in encData is not name=value.", line); break; }
		*eq = 0;
		if (strcmp(line, "clientIp") == 0) rc = setItem(s, "clientIp", eq + 1, 1);
		for (int i = 0; i < CERT_FIELDS; i++)
			if (strcmp(line, certFields[i]) == 0) { *eq = '='; puts_(&pkcs7, ";"); puts_(&pkcs7, line); *eq = 0; certs++; }
		for (int i = 0; i < 3 && rc == 0; i++) {
			char ask[32];
			snprintf(ask, sizeof(ask), "add%s", numbers[i]);
			if (strcmp(line, numbers[i]) == 0 && value(se, ask)) rc = setItem(s, numbers[i], eq + 1, 1);
		}
	}
	free(copy);
	if (rc == 0 && certs > 0) {
		char *st = field(pkcs7.p, "signingtime");
		if (st == NULL) { puts_(&pkcs7, ";signingtime="); puts_(&pkcs7, now(t, sizeof(t))); }
		free(st);
		rc = setItem(s, "pkcs7", pkcs7.p, 1);
	}
	if (rc == 0) rc = setItem(s, "key", key, 1);
	if (rc == 0 && verify) {
		const char *client = value(se, "pkcs7");
		if (client == NULL) rc = fail(s, E_MESSAGE, "The client sent no certificate fields.%s", NULL);
		for (int i = 0; i < 2 && rc == 0; i++) {
			const char *of = i == 0 ? client : se->serverPkcs7;
			char *serial = field(of, "serialnumber");
			buf_t ocsp = { 0 };
			puts_(&ocsp, "BIDOCSP;serialnumber="); puts_(&ocsp, serial ? serial : "");
			puts_(&ocsp, ";status=good;producedat="); puts_(&ocsp, now(t, sizeof(t)));
			rc = setItem(s, i == 0 ? "ocsp" : "serverocsp", ocsp.p, 1);
			free(serial);
			free(ocsp.p);
		}
		if (rc == 0) rc = setItem(s, "serverpkcs7", se->serverPkcs7, 1);
	}
	free(pkcs7.p);
	return rc;
}

/* "status=OK" and the items the merchant set, one "name=value" line each (\n, \r, \\ escaped). */
static char *response(session_t *se)
{
	buf_t b = { 0 };
	puts_(&b, "status=OK\n");
	for (int i = 0; i < se->count; i++)
		if (!se->items[i].fromClient) {
			puts_(&b, se->items[i].key); puts_(&b, "=");
			putEsc(&b, se->items[i].value, 0); puts_(&b, "\n");
		}
	return b.p;
}

int BID_InitTransaction(int session, const char *key, const char *data, const char *authData, const char *operation, const char *sid, char **resp)
{
	pthread_mutex_lock(&lock);
	int rc = readMessage(session, key, data, authData, operation, sid, 0);
	if (rc == 0) *resp = response(get(session));
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_VerifyTransactionRequest(int session, const char *key, const char *data, const char *authData, const char *operation, const char *sid)
{
	pthread_mutex_lock(&lock);
	int rc = readMessage(session, key, data, authData, operation, sid, 1);
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_VerifyTransactionResponse(int session, char **resp)
{
	pthread_mutex_lock(&lock);
	int rc = 0;
	if (value(get(session), "pkcs7") == NULL) rc = fail(session, E_NOTFOUND, "No verified client request in this session.%s", NULL);
	else *resp = response(get(session));
	pthread_mutex_unlock(&lock);
	return rc;
}

static int pkcs7ok(const char *p) { return p && strncmp(p, "BIDPKCS7", 8) == 0; }

int BID_GetPKCS7Info(int session, const char *pkcs7, int item, char **info)
{
	pthread_mutex_lock(&lock);
	int rc = 0;
	char *v = NULL;
	if (!pkcs7ok(pkcs7)) rc = fail(session, E_PKCS7, "Not a pkcs7: '%s'.", pkcs7);
	else if (item < 0 || item >= CERT_FIELDS) rc = fail(session, E_ARGUMENT, "Unknown pkcs7 item.%s", NULL);
	else if ((v = field(pkcs7, certFields[item])) == NULL) rc = fail(session, E_PKCS7, "The pkcs7 has no field '%s'.", certFields[item]);
	else *info = v;
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_GetRecentError(int session, char **resp)
{
	pthread_mutex_lock(&lock);
	*resp = strdup(get(session)->error);
	pthread_mutex_unlock(&lock);
	return 0;
}

static sdo_t *newSdo(const char *xml)
{
	size_t cap = strlen(xml) * 2 + 65536;
	sdo_t *sdo = malloc(sizeof(sdo_t) + cap);
	sdo->cap = cap;
	strcpy(sdo->xml, xml);
	return sdo;
}

static void element(buf_t *b, const char *name, const char *text)
{
	puts_(b, "<"); puts_(b, name); puts_(b, ">");
	putEsc(b, text, 1);
	puts_(b, "</"); puts_(b, name); puts_(b, ">");
}

int BID_CreateSDO(int session, void **sdo, const char *data, const char *dataType, const char *dataDescription,
	const char *clientpkcs7, const char *serverpkcs7, const char *clientocsp, const char *serverocsp)
{
	pthread_mutex_lock(&lock);
	int rc = 0;
	if (empty(dataType) || !pkcs7ok(clientpkcs7) || !pkcs7ok(serverpkcs7) || empty(clientocsp) || empty(serverocsp))
		rc = fail(session, E_SDO, "BID_CreateSDO needs a data type and both sides' pkcs7 and OCSP (type '%s').", dataType);
	else {
		buf_t b = { 0 };
		puts_(&b, "<SDO><SDOData>");
		element(&b, "Data", data);
		element(&b, "DataType", dataType);
		element(&b, "DataDescription", dataDescription);
		puts_(&b, "</SDOData><ClientSignature>");
		element(&b, "PKCS7", clientpkcs7);
		element(&b, "OCSP", clientocsp);
		puts_(&b, "</ClientSignature><MerchantSignature>");
		element(&b, "PKCS7", serverpkcs7);
		element(&b, "OCSP", serverocsp);
		puts_(&b, "</MerchantSignature></SDO>");
		*sdo = newSdo(b.p);
		free(b.p);
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_SDOToXML(int session, void *sdo, char **sdoxml)
{
	if (sdo == NULL) return fail(session, E_SDO, "No SDO.%s", NULL);
	*sdoxml = strdup(((sdo_t *)sdo)->xml);
	return 0;
}

int BID_XMLToSDO(int session, const char *sdoxml, void **sdo)
{
	pthread_mutex_lock(&lock);
	int rc = 0;
	if (sdoxml == NULL || strncmp(sdoxml, "<SDO>", 5) != 0 || strstr(sdoxml, "</SDO>") == NULL || strstr(sdoxml, "<SDOData>") == NULL)
		rc = fail(session, E_SDO, "Not an SDO: '%.80s'.", sdoxml);
	else *sdo = newSdo(sdoxml);
	pthread_mutex_unlock(&lock);
	return rc;
}

/* Puts data into an SDO made without data (an empty <Data></Data>); an SDO holding data is refused. */
int BID_SDOAddData(int session, void *sdo, const char *data)
{
	pthread_mutex_lock(&lock);
	int rc = 0;
	sdo_t *s = sdo;
	char *at = s ? strstr(s->xml, "<Data></Data>") : NULL;
	if (at == NULL) rc = fail(session, E_SDO, "The SDO already holds data.%s", NULL);
	else {
		buf_t b = { 0 };
		put(&b, s->xml, at - s->xml);
		element(&b, "Data", data);
		puts_(&b, at + strlen("<Data></Data>"));
		if (b.len + 1 > s->cap) rc = fail(session, E_SDO, "The data is too large for the SDO.%s", NULL);
		else strcpy(s->xml, b.p);
		free(b.p);
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

int BID_SDOFree(void *sdo) { free(sdo); return 0; }

int BID_Free(void *input) { free(input); return 0; }
