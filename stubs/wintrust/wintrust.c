/*
 * wintrust.c: STAND-IN for Windows' wintrust.dll, so that the update manager's P/Invoke calls
 * (PCMUpdateManagerBL's CryptCatalog.cs, which SolleLix also uses, and the WinVerifyTrust signature check) run under Mono on 64-bit
 * Linux. Built by wintrust.targets into libwintrust.so and libWintrust.dll.so (Mono's names for
 * DllImport "wintrust.dll" and "Wintrust.dll"). Structs follow the Windows layouts the C# declares.
 *
 * CATALOG FORMAT (a plain text file in place of a signed .cat; make-catalog.sh writes one):
 *   one member per line:   <algorithm> <digest in hex> <file name>
 *   e.g.                   SHA256 9f86d081884c7d659a2feaa0c55ad015a3bf4f1b2b0b822cd15d6c15b0f00a08 Foo.xml
 *   <algorithm> is SHA256 (OID 2.16.840.1.101.3.4.2.1) or SHA1 (OID 1.3.14.3.2.26); the file name
 *   is the rest of the line (UTF-8, spaces allowed). Blank lines and lines starting with '#' are
 *   skipped; a UTF-8 BOM and CRLF line ends are accepted. Any other line makes the catalog corrupt:
 *   CryptCATOpen then fails (INVALID_HANDLE_VALUE), as Windows does for a damaged catalog.
 *   Each member comes back as a CRYPTCATMEMBER whose SIP_INDIRECT_DATA holds the algorithm OID
 *   (ANSI) and the digest bytes, with one attribute "File" whose value is the file name in UTF-16
 *   (terminator counted in cbValue). Comparing a file's hash with the digest is left to the caller.
 *   Only reading is supported (open flags are ignored).
 *
 * WinVerifyTrust (action WINTRUST_ACTION_GENERIC_VERIFY_V2, WTD_CHOICE_FILE) verifies the file's
 * Authenticode signature for real with osslsigncode (must be on PATH), trusting only the root
 * certificates in the PEM file named by the environment variable WINTRUST_ROOT_CA, or else in
 * wintrust-roots.pem next to this library. Results: 0 trusted; TRUST_E_NOSIGNATURE no signature
 * (or a file type osslsigncode does not know); CERT_E_UNTRUSTEDROOT / CERT_E_EXPIRED the signer's
 * chain fails; TRUST_E_BAD_DIGEST the chain is good but the file or signature is not.
 * With dwStateAction WTD_STATEACTION_VERIFY the state stays in hWVTStateData until a call with
 * WTD_STATEACTION_CLOSE; meanwhile WTHelperProvDataFromStateData, WTHelperGetProvSignerFromChain
 * and WTHelperGetProvCertFromChain give the signer and its chain (signer first) as
 * CRYPT_PROVIDER_CERT entries whose pCert is a CERT_CONTEXT holding the certificate's DER bytes.
 * File paths (CryptCATOpen's name, WINTRUST_FILE_INFO.pcwszFilePath) are taken as UTF-16, as on
 * Windows, or as UTF-8, which is what Mono passes for CharSet.Auto/Ansi strings on Unix.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <iconv.h>
#include <libgen.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>
#include <openssl/pkcs7.h>
#include <openssl/x509.h>
#include <openssl/x509_vfy.h>

#define EXPORT __attribute__((visibility("default")))
#define INVALID_HANDLE_VALUE ((void *)-1)

typedef uint32_t DWORD;
typedef int32_t BOOL;
typedef uint16_t WCHAR;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

/* CRYPT_OBJID_BLOB, CRYPT_HASH_BLOB, CRYPT_ATTR_BLOB */
typedef struct { DWORD cbData; uint8_t *pbData; } CRYPT_BLOB;
typedef struct { char *pszObjId; CRYPT_BLOB Value; } CRYPT_ATTRIBUTE_TYPE_VALUE;
typedef struct { char *pszObjId; CRYPT_BLOB Parameters; } CRYPT_ALGORITHM_IDENTIFIER;
typedef struct {
    CRYPT_ATTRIBUTE_TYPE_VALUE Data;
    CRYPT_ALGORITHM_IDENTIFIER DigestAlgorithm;
    CRYPT_BLOB Digest;
} SIP_INDIRECT_DATA;
typedef struct {
    DWORD cbStruct;
    WCHAR *pwszReferenceTag;
    WCHAR *pwszFileName;
    GUID gSubjectType;
    DWORD fdwMemberFlags;
    SIP_INDIRECT_DATA *pIndirectData;
    DWORD dwCertVersion;
    DWORD dwReserved;
    void *hReserved;
    CRYPT_BLOB sEncodedIndirectData;
    CRYPT_BLOB sEncodedMemberInfo;
} CRYPTCATMEMBER;
typedef struct {
    DWORD cbStruct;
    WCHAR *pwszReferenceTag;
    DWORD dwAttrTypeAndAction;
    DWORD cbValue;
    uint8_t *pbValue;
    DWORD dwReserved;
} CRYPTCATATTRIBUTE;

#ifdef __LP64__
_Static_assert(sizeof(CRYPTCATMEMBER) == 104 && sizeof(CRYPTCATATTRIBUTE) == 40
               && sizeof(SIP_INDIRECT_DATA) == 64, "layout of the C# Cryptcat*/SipIndirectData structs");
#endif

/* CRYPTCAT_ATTR_AUTHENTICATED | CRYPTCAT_ATTR_NAMEASCII | CRYPTCAT_ATTR_DATAASCII */
#define FILE_ATTR_FLAGS 0x10010001u
#define CATALOG_MAGIC 0x43415430u
static WCHAR FileTag[] = { 'F', 'i', 'l', 'e', 0 };
static char SpcCabDataOid[] = "1.3.6.1.4.1.311.2.1.25";
static const struct { const char *name; char *oid; DWORD size; } Algorithms[] = {
    { "SHA256", "2.16.840.1.101.3.4.2.1", 32 },
    { "SHA1", "1.3.14.3.2.26", 20 },
};

typedef struct {
    CRYPTCATMEMBER member;
    CRYPTCATATTRIBUTE attr;
    SIP_INDIRECT_DATA sip;
    uint8_t digest[64];
} CatEntry;

typedef struct { uint32_t magic; size_t count; CatEntry *entries; } Catalog;

/* iconv between UTF-8 and UTF-16LE; returns a malloc'd NUL-terminated string (*outBytes: its size
 * in bytes with the terminator) or NULL. */
static void *convert(const char *to, const char *from, const void *in, size_t inBytes, size_t *outBytes)
{
    iconv_t cd = iconv_open(to, from);
    if (cd == (iconv_t)-1)
        return NULL;
    size_t cap = inBytes * 2 + 4, left = cap;
    char *out = calloc(1, cap), *dst = out, *src = (char *)in;
    if (out && iconv(cd, &src, &inBytes, &dst, &left) == (size_t)-1) {
        free(out);
        out = NULL;
    }
    iconv_close(cd);
    if (out && outBytes)
        *outBytes = (size_t)(dst - out) + 2;
    return out;
}

static WCHAR *utf16_from_utf8(const char *s, size_t *bytes)
{
    return convert("UTF-16LE", "UTF-8", s, strlen(s), bytes);
}

/* A path as it arrives from C#: UTF-16 (CharSet.Unicode, LPCWSTR fields) or UTF-8 (Mono marshals
 * CharSet.Auto/Ansi as UTF-8 on Unix). UTF-8 never has a NUL second byte, UTF-16 text does. */
static char *path_from_native(const void *p)
{
    const uint8_t *b = p;
    if (!b || !b[0])
        return NULL;
    if (b[1] != 0)
        return strdup((const char *)b);
    size_t n = 0;
    while (((const WCHAR *)p)[n])
        n++;
    return convert("UTF-8", "UTF-16LE", p, n * 2, NULL);
}

static int parse_line(char *line, CatEntry *e)
{
    char *alg = strtok_r(line, " \t", &line), *hex = strtok_r(NULL, " \t", &line);
    if (!alg || !hex || !line)
        return -1;
    line += strspn(line, " \t");
    if (!*line)
        return -1;
    for (size_t i = 0; i < sizeof Algorithms / sizeof *Algorithms; i++) {
        if (strcmp(alg, Algorithms[i].name) != 0 || strlen(hex) != Algorithms[i].size * 2)
            continue;
        if (strspn(hex, "0123456789abcdefABCDEF") != strlen(hex))
            return -1;
        for (DWORD j = 0; j < Algorithms[i].size; j++) {
            unsigned v;
            sscanf(hex + 2 * j, "%2x", &v);
            e->digest[j] = (uint8_t)v;
        }
        size_t nameBytes;
        WCHAR *name = utf16_from_utf8(line, &nameBytes);
        WCHAR *tag = utf16_from_utf8(hex, NULL);
        if (!name || !tag) {
            free(name);
            free(tag);
            return -1;
        }
        e->sip.Data.pszObjId = SpcCabDataOid;
        e->sip.DigestAlgorithm.pszObjId = Algorithms[i].oid;
        e->sip.Digest.cbData = Algorithms[i].size;
        e->member.cbStruct = sizeof e->member;
        e->member.pwszReferenceTag = tag;
        e->attr.cbStruct = sizeof e->attr;
        e->attr.pwszReferenceTag = FileTag;
        e->attr.dwAttrTypeAndAction = FILE_ATTR_FLAGS;
        e->attr.cbValue = (DWORD)nameBytes;
        e->attr.pbValue = (uint8_t *)name;
        return 0;
    }
    return -1;
}

static Catalog *as_catalog(void *h)
{
    Catalog *c = h;
    return (c && h != INVALID_HANDLE_VALUE && c->magic == CATALOG_MAGIC) ? c : NULL;
}

EXPORT BOOL CryptCATClose(void *hCatalog)
{
    Catalog *c = as_catalog(hCatalog);
    if (!c) {
        errno = EINVAL;
        return 0;
    }
    for (size_t i = 0; i < c->count; i++) {
        free(c->entries[i].member.pwszReferenceTag);
        free(c->entries[i].attr.pbValue);
    }
    c->magic = 0;
    free(c->entries);
    free(c);
    return 1;
}

EXPORT void *CryptCATOpen(const void *pwszFileName, DWORD fdwOpenFlags, void *hProv, DWORD dwPublicVersion,
                          DWORD dwEncodingType)
{
    (void)fdwOpenFlags, (void)hProv, (void)dwPublicVersion, (void)dwEncodingType;
    char *path = path_from_native(pwszFileName), *line = NULL;
    FILE *f = path ? fopen(path, "r") : NULL;
    free(path);
    if (!f)
        return INVALID_HANDLE_VALUE;
    Catalog *c = calloc(1, sizeof *c);
    size_t cap = 0, len = 0;
    int ok = 1;
    if (!c) {
        fclose(f);
        return INVALID_HANDLE_VALUE;
    }
    c->magic = CATALOG_MAGIC;
    for (int first = 1; ok && getline(&line, &len, f) != -1; first = 0) {
        char *s = line + (first && strncmp(line, "\xEF\xBB\xBF", 3) == 0 ? 3 : 0);
        s[strcspn(s, "\r\n")] = 0;
        s += strspn(s, " \t");
        if (!*s || *s == '#')
            continue;
        if (c->count == cap) {
            CatEntry *more = realloc(c->entries, (cap = cap ? cap * 2 : 16) * sizeof *more);
            if (!(ok = more != NULL))
                break;
            c->entries = more;
        }
        memset(&c->entries[c->count], 0, sizeof(CatEntry));
        if ((ok = parse_line(s, &c->entries[c->count]) == 0))
            c->count++;
    }
    free(line);
    fclose(f);
    for (size_t i = 0; i < c->count; i++) { /* inner pointers, set once the array stops moving */
        c->entries[i].member.pIndirectData = &c->entries[i].sip;
        c->entries[i].sip.Digest.pbData = c->entries[i].digest;
    }
    if (!ok) {
        CryptCATClose(c);
        errno = EINVAL;
        return INVALID_HANDLE_VALUE;
    }
    return c;
}

EXPORT CRYPTCATMEMBER *CryptCATEnumerateMember(void *hCatalog, CRYPTCATMEMBER *pPrevMember)
{
    Catalog *c = as_catalog(hCatalog);
    if (!c)
        return NULL;
    size_t next = 0;
    if (pPrevMember) {
        CatEntry *prev = (CatEntry *)pPrevMember;
        if (prev < c->entries || prev >= c->entries + c->count)
            return NULL;
        next = (size_t)(prev - c->entries) + 1;
    }
    return next < c->count ? &c->entries[next].member : NULL;
}

EXPORT CRYPTCATATTRIBUTE *CryptCATEnumerateAttr(void *hCatalog, CRYPTCATMEMBER *pCatMember,
                                                CRYPTCATATTRIBUTE *pPrevAttr)
{
    Catalog *c = as_catalog(hCatalog);
    CatEntry *e = (CatEntry *)pCatMember;
    if (!c || !e || e < c->entries || e >= c->entries + c->count)
        return NULL;
    return pPrevAttr ? NULL : &e->attr;
}

/* ---- WinVerifyTrust ---- */

typedef struct { DWORD cbStruct; const void *pcwszFilePath; void *hFile; GUID *pgKnownSubject; } WINTRUST_FILE_INFO;
typedef struct {
    DWORD cbStruct;
    void *pPolicyCallbackData;
    void *pSIPClientData;
    DWORD dwUIChoice;
    DWORD fdwRevocationChecks;
    DWORD dwUnionChoice;
    WINTRUST_FILE_INFO *pFile;
    DWORD dwStateAction;
    void *hWVTStateData;
    WCHAR *pwszURLReference;
    DWORD dwProvFlags;
    DWORD dwUIContext;
} WINTRUST_DATA;
typedef struct {
    DWORD dwCertEncodingType;
    uint8_t *pbCertEncoded;
    DWORD cbCertEncoded;
    void *pCertInfo;
    void *hCertStore;
} CERT_CONTEXT;
typedef struct {
    DWORD cbStruct;
    CERT_CONTEXT *pCert;
    BOOL fCommercial, fTrustedRoot, fSelfSigned, fTestCert;
    DWORD dwRevokedReason, dwConfidence, dwError;
    void *pTrustListContext;
    BOOL fTrustListSignerCert;
    void *pCtlContext;
    DWORD dwCtlError;
    BOOL fIsCyclic;
    void *pChainElement;
} CRYPT_PROVIDER_CERT;
typedef struct {
    DWORD cbStruct;
    DWORD sftVerifyAsOf[2];
    DWORD csCertChain;
    CRYPT_PROVIDER_CERT *pasCertChain;
    DWORD dwSignerType;
    void *psSigner;
    DWORD dwError;
    DWORD csCounterSigners;
    void *pasCounterSigners;
    void *pChainContext;
} CRYPT_PROVIDER_SGNR;

#ifdef __LP64__
_Static_assert(sizeof(WINTRUST_DATA) == 80 && sizeof(WINTRUST_FILE_INFO) == 32 && sizeof(CERT_CONTEXT) == 40,
               "layout of WINTRUST_DATA, WINTRUST_FILE_INFO and CERT_CONTEXT");
#endif

/* What hWVTStateData points at (Windows: CRYPT_PROVIDER_DATA, only ever handed back to WTHelper*). */
#define STATE_MAGIC 0x57565453u
typedef struct {
    uint32_t magic;
    CRYPT_PROVIDER_SGNR signer; /* csCertChain == 0: no signature was read */
    CRYPT_PROVIDER_CERT *certs;
    CERT_CONTEXT *contexts;
} ProviderData;

#define WTD_CHOICE_FILE 1
#define WTD_STATEACTION_VERIFY 1
#define WTD_STATEACTION_CLOSE 2
#define TRUST_E_PROVIDER_UNKNOWN ((int32_t)0x800B0001)
#define TRUST_E_SUBJECT_FORM_UNKNOWN ((int32_t)0x800B0003)
#define TRUST_E_NOSIGNATURE ((int32_t)0x800B0100)
#define CERT_E_EXPIRED ((int32_t)0x800B0101)
#define CERT_E_UNTRUSTEDROOT ((int32_t)0x800B0109)
#define TRUST_E_BAD_DIGEST ((int32_t)0x80096010)
static const GUID GenericVerifyV2 = { 0x00AAC56B, 0xCD44, 0x11D0, { 0x8C, 0xC2, 0x00, 0xC0, 0x4F, 0xC2, 0x95, 0xEE } };

/* Runs a command with its output discarded; returns its exit code, or -1. */
static int run(char *const argv[])
{
    posix_spawn_file_actions_t fa;
    pid_t pid;
    int status;
    posix_spawn_file_actions_init(&fa);
    posix_spawn_file_actions_addopen(&fa, 1, "/dev/null", O_WRONLY, 0);
    posix_spawn_file_actions_addopen(&fa, 2, "/dev/null", O_WRONLY, 0);
    int err = posix_spawnp(&pid, argv[0], &fa, NULL, argv, environ);
    posix_spawn_file_actions_destroy(&fa);
    if (err)
        return -1;
    while (waitpid(pid, &status, 0) == -1)
        if (errno != EINTR)
            return -1;
    return WIFEXITED(status) ? WEXITSTATUS(status) : -1;
}

static char *roots_path(void)
{
    const char *env = getenv("WINTRUST_ROOT_CA");
    Dl_info info;
    if (env && *env)
        return strdup(env);
    if (!dladdr((void *)&run, &info) || !info.dli_fname)
        return NULL;
    char *lib = strdup(info.dli_fname), *path = NULL;
    if (lib && asprintf(&path, "%s/wintrust-roots.pem", dirname(lib)) < 0)
        path = NULL;
    free(lib);
    return path;
}

/* The signature's PKCS#7 as osslsigncode extracts it, or NULL when the file holds none. */
static PKCS7 *read_signature(const char *file)
{
    char dir[] = "/tmp/wintrust.XXXXXX", *sig = NULL;
    PKCS7 *p7 = NULL;
    if (!mkdtemp(dir) || asprintf(&sig, "%s/signature.p7", dir) < 0)
        return NULL;
    char *argv[] = { "osslsigncode", "extract-signature", "-in", (char *)file, "-out", sig, NULL };
    FILE *f = run(argv) == 0 ? fopen(sig, "rb") : NULL;
    long size = f && fseek(f, 0, SEEK_END) == 0 ? ftell(f) : 0;
    uint8_t *buf = size > 8 ? malloc((size_t)size) : NULL;
    if (buf && fseek(f, 0, SEEK_SET) == 0 && fread(buf, 1, (size_t)size, f) == (size_t)size) {
        /* osslsigncode 2.5 keeps a PE signature's WIN_CERTIFICATE header (length, revision 0x0200,
         * type PKCS_SIGNED_DATA 0x0002) in front of the PKCS#7; later versions drop it. */
        const uint8_t *der = buf + (memcmp(buf + 4, "\x00\x02\x02\x00", 4) == 0 ? 8 : 0);
        p7 = d2i_PKCS7(NULL, &der, size - (der - buf));
    }
    free(buf);
    if (f)
        fclose(f);
    unlink(sig);
    rmdir(dir);
    free(sig);
    return p7;
}

static void free_state(ProviderData *s)
{
    for (DWORD i = 0; i < s->signer.csCertChain; i++)
        OPENSSL_free(s->contexts[i].pbCertEncoded);
    free(s->certs);
    free(s->contexts);
    s->magic = 0;
    free(s);
}

/* Puts the chain (signer first) into the state; returns the X509 verify error (X509_V_OK if the
 * chain ends in one of the roots). */
static int load_chain(ProviderData *s, PKCS7 *p7, const char *roots)
{
    STACK_OF(X509) *signers = PKCS7_get0_signers(p7, NULL, 0);
    X509_STORE *store = X509_STORE_new();
    X509_STORE_CTX *ctx = X509_STORE_CTX_new();
    int error = X509_V_ERR_UNSPECIFIED;
    if (signers && sk_X509_num(signers) > 0 && store && ctx && PKCS7_type_is_signed(p7)) {
        X509 *signer = sk_X509_value(signers, 0);
        if (roots)
            X509_STORE_load_file(store, roots);
        X509_STORE_CTX_init(ctx, store, signer, p7->d.sign->cert);
        error = X509_verify_cert(ctx) == 1 ? X509_V_OK : X509_STORE_CTX_get_error(ctx);
        STACK_OF(X509) *chain = X509_STORE_CTX_get1_chain(ctx);
        int n = chain ? sk_X509_num(chain) : 0;
        if (n == 0) {
            sk_X509_pop_free(chain, X509_free);
            chain = sk_X509_new_null();
            sk_X509_push(chain, X509_dup(signer));
            n = 1;
        }
        s->certs = calloc(n, sizeof *s->certs);
        s->contexts = calloc(n, sizeof *s->contexts);
        for (int i = 0; s->certs && s->contexts && i < n; i++) {
            CERT_CONTEXT *cc = &s->contexts[i];
            int len = i2d_X509(sk_X509_value(chain, i), &cc->pbCertEncoded);
            if (len <= 0)
                break;
            cc->dwCertEncodingType = 0x00010001; /* X509_ASN_ENCODING | PKCS_7_ASN_ENCODING */
            cc->cbCertEncoded = (DWORD)len;
            s->certs[i].cbStruct = sizeof s->certs[i];
            s->certs[i].pCert = cc;
            s->signer.csCertChain = (DWORD)(i + 1);
        }
        s->signer.pasCertChain = s->certs;
        sk_X509_pop_free(chain, X509_free);
    }
    sk_X509_free(signers);
    X509_STORE_CTX_free(ctx);
    X509_STORE_free(store);
    return error;
}

EXPORT int32_t WinVerifyTrust(void *hwnd, const GUID *pgActionID, WINTRUST_DATA *pWVTData)
{
    (void)hwnd;
    if (!pgActionID || memcmp(pgActionID, &GenericVerifyV2, sizeof(GUID)) != 0)
        return TRUST_E_PROVIDER_UNKNOWN;
    if (!pWVTData)
        return TRUST_E_SUBJECT_FORM_UNKNOWN;
    if (pWVTData->dwStateAction == WTD_STATEACTION_CLOSE) {
        ProviderData *s = pWVTData->hWVTStateData;
        if (s && s->magic == STATE_MAGIC)
            free_state(s);
        pWVTData->hWVTStateData = NULL;
        return 0;
    }
    if (pWVTData->dwUnionChoice != WTD_CHOICE_FILE || !pWVTData->pFile)
        return TRUST_E_SUBJECT_FORM_UNKNOWN;
    char *file = path_from_native(pWVTData->pFile->pcwszFilePath), *roots = roots_path();
    ProviderData *s = calloc(1, sizeof *s);
    PKCS7 *p7 = file ? read_signature(file) : NULL;
    int32_t result = TRUST_E_NOSIGNATURE;
    if (s)
        s->magic = STATE_MAGIC;
    if (s && p7) {
        s->signer.cbStruct = sizeof s->signer;
        int chainError = load_chain(s, p7, roots);
        char *argv[] = { "osslsigncode", "verify", "-in", file, "-CAfile", roots ? roots : "/nonexistent", NULL };
        if (run(argv) == 0)
            result = 0;
        else if (chainError == X509_V_ERR_CERT_HAS_EXPIRED || chainError == X509_V_ERR_CERT_NOT_YET_VALID)
            result = CERT_E_EXPIRED;
        else if (chainError != X509_V_OK)
            result = CERT_E_UNTRUSTEDROOT;
        else
            result = TRUST_E_BAD_DIGEST;
    }
    PKCS7_free(p7);
    free(file);
    free(roots);
    if (s && pWVTData->dwStateAction == WTD_STATEACTION_VERIFY)
        pWVTData->hWVTStateData = s;
    else if (s)
        free_state(s);
    return result;
}

EXPORT void *WTHelperProvDataFromStateData(void *hStateData)
{
    ProviderData *s = hStateData;
    return s && s->magic == STATE_MAGIC ? s : NULL;
}

EXPORT CRYPT_PROVIDER_SGNR *WTHelperGetProvSignerFromChain(void *pProvData, DWORD idxSigner, BOOL fCounterSigner,
                                                          DWORD idxCounterSigner)
{
    (void)idxCounterSigner;
    ProviderData *s = WTHelperProvDataFromStateData(pProvData);
    return s && idxSigner == 0 && !fCounterSigner && s->signer.csCertChain > 0 ? &s->signer : NULL;
}

EXPORT CRYPT_PROVIDER_CERT *WTHelperGetProvCertFromChain(CRYPT_PROVIDER_SGNR *pSgnr, DWORD idxCert)
{
    return pSgnr && idxCert < pSgnr->csCertChain ? &pSgnr->pasCertChain[idxCert] : NULL;
}
