<%@ Page Language="C#" Inherits="products" %>
